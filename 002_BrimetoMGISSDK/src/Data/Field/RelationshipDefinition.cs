using System;
using System.Xml.Serialization;

namespace Brimeto.MGISSDK.Data.Field
{
    /// <summary>
    /// Links a form (the origin, e.g. a feature) to a child form filled for it (the destination,
    /// e.g. an inspection); the child's foreign-key attribute takes the origin's key attribute.
    /// </summary>
    public class RelationshipDefinition
    {
        [XmlAttribute]
        public Guid ID { get; set; }

        [XmlAttribute]
        public Guid OriginID { get; set; }

        [XmlAttribute]
        public Guid DestinationID { get; set; }

        [XmlAttribute]
        public string OriginKeyAttributeName { get; set; }

        [XmlAttribute]
        public string OriginForeignKeyAttributeName { get; set; }
    }
}
