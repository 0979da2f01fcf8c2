using System.Collections.Generic;
using System.Xml.Serialization;

namespace Brimeto.MGISSDK.Data.FieldActions
{
    /// <summary>
    /// A group of attribute steps shown together.
    /// </summary>
    public class GroupStepDefinition : StepDefinition
    {
        public GroupStepDefinition()
        {
            Steps = new List<StepDefinition>();
        }

        [XmlArrayItem("Step")]
        public List<StepDefinition> Steps { get; set; }
    }
}
