using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace Brimeto.MGISSDK.Data.FieldActions
{
    /// <summary>
    /// A layout of a form for one kind of user: its pages and their steps.
    /// </summary>
    public class FieldActionDefinition
    {
        private static readonly Regex _identifier = new Regex(@"[A-Za-z_][A-Za-z0-9_]*");

        public FieldActionDefinition()
        {
            Views = new List<FieldActionView>();
        }

        [XmlAttribute]
        public FieldActionType ActionType { get; set; }

        [XmlElement("View")]
        public List<FieldActionView> Views { get; set; }

        /// <summary>
        /// A copy whose action type can be changed; the pages and steps are shared.
        /// </summary>
        public FieldActionDefinition Clone()
        {
            return (FieldActionDefinition)MemberwiseClone();
        }

        /// <summary>
        /// Links each step to the steps whose usage expressions read its attribute, by the
        /// attribute names the expressions name. Always succeeds.
        /// </summary>
        public bool VerifyAndSetExpressions(out string error)
        {
            error = null;
            var steps = new List<StepDefinition>();
            foreach (FieldActionView view in Views)
                AddSteps(view, steps);
            foreach (StepDefinition step in steps)
                step.UsageExpressionDependencies.Clear();
            foreach (StepDefinition dependent in steps)
            {
                if (string.IsNullOrEmpty(dependent.UsageExpression.Text))
                    continue;
                foreach (Match match in _identifier.Matches(dependent.UsageExpression.Text))
                {
                    foreach (StepDefinition step in steps)
                    {
                        var attributeStep = step as AttributeStepDefinition;
                        if (attributeStep != null && attributeStep.AttributeName == match.Value && step != dependent &&
                            !step.UsageExpressionDependencies.Contains(dependent))
                            step.UsageExpressionDependencies.Add(dependent);
                    }
                }
            }
            return true;
        }

        private static void AddSteps(StepDefinition step, List<StepDefinition> steps)
        {
            steps.Add(step);
            List<StepDefinition> children = step is FieldActionView ? ((FieldActionView)step).Steps :
                step is GroupStepDefinition ? ((GroupStepDefinition)step).Steps : null;
            if (children != null)
                foreach (StepDefinition child in children)
                    AddSteps(child, steps);
        }
    }
}
