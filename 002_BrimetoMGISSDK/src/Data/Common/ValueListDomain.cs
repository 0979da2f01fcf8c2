using System.Collections.Generic;
using System.Xml.Serialization;

namespace Brimeto.MGISSDK.Data.Common
{
    /// <summary>
    /// A list of values to pick from; a string list may allow other values too.
    /// </summary>
    public class ValueListDomain : Domain
    {
        public ValueListDomain()
        {
            ValueList = new List<object>();
        }

        public override DomainType DomainType { get { return DomainType.ValueList; } }

        [XmlElement("Value")]
        public List<object> ValueList { get; set; }

        [XmlAttribute]
        public AttributeType AttributeType { get; set; }

        [XmlAttribute]
        public bool AllowNonDomainValues { get; set; }
    }
}
