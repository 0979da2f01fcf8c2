using System;
using System.Xml.Serialization;

namespace Brimeto.MGISSDK.Data.FieldActions
{
    /// <summary>
    /// A step that lists the child forms of a relationship and opens new ones.
    /// </summary>
    public class RelationshipStepDefinition : StepDefinition
    {
        [XmlAttribute]
        public Guid RelationshipDefinitionID { get; set; }
    }
}
