using System.Collections.Generic;
using System.Xml.Serialization;
using USP.Express.Pro;

namespace Brimeto.MGISSDK.Data.FieldActions
{
    /// <summary>
    /// A layout of a form for one kind of user: its pages and their steps.
    /// </summary>
    public class FieldActionDefinition
    {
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
        /// Compiles the rules of every step, and links each step to the steps whose usage
        /// expressions read its attribute. False, with the messages, when a rule does not compile.
        /// </summary>
        public bool VerifyAndSetExpressions(out string error)
        {
            var errors = new List<string>();
            var steps = new List<StepDefinition>();
            foreach (FieldActionView view in Views)
                AddSteps(view, steps);
            foreach (StepDefinition step in steps)
            {
                step.UsageExpressionDependencies.Clear();
                Compile(step.UsageExpression, step, errors);
                var attributeStep = step as AttributeStepDefinition;
                if (attributeStep != null)
                    Compile(attributeStep.ValueExpression, step, errors);
            }
            foreach (StepDefinition dependent in steps)
            {
                if (dependent.UsageExpression.Tree == null)
                    continue;
                foreach (Variable variable in dependent.UsageExpression.Tree.Variables)
                {
                    foreach (StepDefinition step in steps)
                    {
                        var attributeStep = step as AttributeStepDefinition;
                        if (attributeStep != null && attributeStep.AttributeName == variable.Name && step != dependent &&
                            !step.UsageExpressionDependencies.Contains(dependent))
                            step.UsageExpressionDependencies.Add(dependent);
                    }
                }
            }
            error = errors.Count == 0 ? null : string.Join("; ", errors);
            return errors.Count == 0;
        }

        private static void Compile(FieldActionExpression expression, StepDefinition step, List<string> errors)
        {
            string error;
            if (expression != null && !expression.Compile(out error))
                errors.Add(step.Name + ": " + error);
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
