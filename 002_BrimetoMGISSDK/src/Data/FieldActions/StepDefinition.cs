using System.Collections.Generic;
using System.Xml.Serialization;

namespace Brimeto.MGISSDK.Data.FieldActions
{
    /// <summary>
    /// One step of a field action's layout: a page, a group, an attribute or a relationship.
    /// </summary>
    [XmlInclude(typeof(FieldActionView))]
    [XmlInclude(typeof(AttributeStepDefinition))]
    [XmlInclude(typeof(MeasurementAttributeStepDefinition))]
    [XmlInclude(typeof(GroupStepDefinition))]
    [XmlInclude(typeof(RelationshipStepDefinition))]
    public abstract class StepDefinition
    {
        protected StepDefinition()
        {
            UsageExpression = new FieldActionExpression();
            UsageExpressionDependencies = new List<StepDefinition>();
        }

        [XmlAttribute]
        public string Name { get; set; }

        public FieldActionExpression UsageExpression { get; set; }

        /// <summary>
        /// The steps whose usage expressions read this step's value, so they are evaluated again
        /// when it changes; filled by FieldActionDefinition.VerifyAndSetExpressions.
        /// </summary>
        [XmlIgnore]
        public List<StepDefinition> UsageExpressionDependencies { get; private set; }
    }
}
