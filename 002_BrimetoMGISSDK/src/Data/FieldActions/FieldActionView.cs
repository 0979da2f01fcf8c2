using System.Collections.Generic;
using System.Xml.Serialization;

namespace Brimeto.MGISSDK.Data.FieldActions
{
    /// <summary>
    /// A page of a field action's layout, with its steps.
    /// </summary>
    public class FieldActionView : StepDefinition
    {
        public enum FieldActionViewType
        {
            Page
        }

        public FieldActionView()
        {
            Steps = new List<StepDefinition>();
        }

        [XmlAttribute]
        public FieldActionViewType ViewType { get; set; }

        [XmlArrayItem("Step")]
        public List<StepDefinition> Steps { get; set; }
    }
}
