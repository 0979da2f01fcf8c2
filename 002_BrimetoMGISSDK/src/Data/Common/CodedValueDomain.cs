using System.Collections.Generic;
using System.Xml.Serialization;

namespace Brimeto.MGISSDK.Data.Common
{
    /// <summary>
    /// A list of codes, each shown by its description.
    /// </summary>
    public class CodedValueDomain : Domain
    {
        public CodedValueDomain()
        {
            CodedValues = new List<CodedValue>();
        }

        public override DomainType DomainType { get { return DomainType.CodedValue; } }

        [XmlElement("CodedValue")]
        public List<CodedValue> CodedValues { get; set; }

        /// <summary>
        /// The description of a code, or null when the code is not in the domain.
        /// </summary>
        public string GetDescription(object code)
        {
            if (code == null)
                return null;
            CodedValue codedValue = CodedValues.Find(c => c.Value != null && c.Value.ToString() == code.ToString());
            return codedValue == null ? null : codedValue.Description;
        }
    }
}
