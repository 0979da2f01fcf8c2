using System.Xml.Serialization;
using Brimeto.MGISSDK.Data.Common;

namespace Brimeto.MGISSDK.Data.FieldActions
{
    /// <summary>
    /// A step that edits one attribute of the form, named by AttributeName.
    /// </summary>
    public class AttributeStepDefinition : StepDefinition
    {
        [XmlAttribute]
        public string AttributeName { get; set; }

        [XmlIgnore]
        public AttributeDefinition AttributeDefinition { get; internal set; }

        [XmlAttribute]
        public AutoFieldType AutoFieldType { get; set; }

        [XmlIgnore]
        public bool IsAutoField
        {
            get { return AutoFieldType != AutoFieldType.None; }
        }

        /// <summary>
        /// The expression that gives the attribute's value, or null.
        /// </summary>
        public FieldActionExpression ValueExpression { get; set; }
    }
}
