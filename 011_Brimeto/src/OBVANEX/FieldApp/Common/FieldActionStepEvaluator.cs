/*
 * Evaluates a field action step's expressions against an entity being edited: whether the step is
 * shown (its usage) and what value it supplies (its value). Both public evaluators go through the
 * shared Evaluate, which feeds each expression variable from the caller's edited values first and
 * the entity's stored attributes second. Missing, unset or empty inputs become DBNull. Evaluation
 * failures are collected as messages in the caller's error list instead of being thrown.
 */
using System;
using System.Collections.Generic;
using Brimeto.MGISSDK.Data.Common;
using Brimeto.MGISSDK.Data.Field;
using Brimeto.MGISSDK.Data.FieldActions;
using USP.Express.Pro;
using USP.Express.Pro.Exceptions;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    /// <summary>
    /// Utility class to evaluate a field action step.
    /// </summary>
    public class FieldActionStepEvaluator
    {
        /// <summary>
        /// Only read after construction; the value-expression path expects it to be an
        /// AttributeStepDefinition.
        /// </summary>
        private readonly StepDefinition _fieldActionStepDefinition;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="fieldActionStepDefinition"></param>
        public FieldActionStepEvaluator(StepDefinition fieldActionStepDefinition)
        {
            _fieldActionStepDefinition = fieldActionStepDefinition;
        }

        /// <summary>
        /// Evaluates the usage expression for the given entity.
        /// </summary>
        /// <param name="entity">Entity being edited.</param>
        /// <param name="errors">List of errors that occurred.</param>
        /// <returns>The usage evaluated for the given entity.</returns>
        public AttributeUse EvaluateUsageExpression(Entity entity, Dictionary<string, object> editedValues, List<string> errors)
        {
            var usageExpression = _fieldActionStepDefinition.UsageExpression;
            var result = Evaluate(usageExpression.Tree, entity, editedValues, errors);
            // A missing or DBNull result hides the step, a boolean shows (true) or hides (false)
            // it; any other result must be the name of an AttributeUse member, otherwise
            // Enum.Parse throws to the caller.
            if (result is bool)
                return (bool)result ? AttributeUse.EditOnly : AttributeUse.Hidden;
            return (result == null || result is DBNull) ? AttributeUse.Hidden : (AttributeUse)Enum.Parse(typeof(AttributeUse), result.ToString());
        }

        /// <summary>
        /// Evaluates the value expression for the given entity.
        /// </summary>
        /// <param name="entity">Entity being edited.</param>
        /// <param name="errors">List of errors that occurred.</param>
        /// <returns></returns>
        public object EvaluateValueExpression(Entity entity, Dictionary<string, object> editedValues, List<string> errors)
        {
            // For any other step kind the as-cast gives null, which is then dereferenced on the
            // next line, so this method is meant only for attribute steps.
            var attributeStepDefinition = _fieldActionStepDefinition as AttributeStepDefinition;
            var valueExpression = attributeStepDefinition.ValueExpression;
            var attributeDefinition = attributeStepDefinition.AttributeDefinition;
            object result = null;
            if (valueExpression != null && attributeDefinition != null)
            {
                // Snapshot of the count, because the list may already hold earlier errors. For
                // example, with 2 errors before and 3 after, this evaluation failed, so the value
                // is not converted and null is returned.
                int errorCount = errors.Count;
                var value = Evaluate(valueExpression.Tree, entity, editedValues, errors);
                if (errorCount == errors.Count && value != null)
                {
                    try
                    {
                        // Converts the raw result to the attribute's storage type; if the
                        // conversion throws, its message is recorded and result stays null.
                        result = AttributeDefinition.ConvertValueType(value, attributeDefinition.StorageType);
                    }
                    catch (Exception exception)
                    {
                        errors.Add(exception.Message);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// With an empty edits map, every variable is read from the entity's stored attributes.
        /// </summary>
        public object Evaluate(ExpressionTree tree, Entity entity, List<string> errors)
        {
            return Evaluate(tree, entity, new Dictionary<string, object>(), errors);
        }

        public object Evaluate(ExpressionTree tree, Entity entity, Dictionary<string, object> editedValues, List<string> errors)
        {
            // A null tree yields null, which the usage evaluator turns into Hidden and the value
            // evaluator treats as no value.
            if (tree == null)
            {
                return null;
            }
            object result = null;
            int count = tree.Variables.Count;
            // The parameter array is index-aligned with tree.Variables and is passed positionally
            // to tree.Evaluate.
            object[] parameterValues = new object[count];
            for (int index = 0; index < count; index++)
            {
                string name = tree.Variables[index].Name;
                // Edited values take precedence over stored attributes, so expressions see the
                // user's in-progress edits.
                if (editedValues.ContainsKey(name))
                {
                    var editedValue = editedValues[name];
                    // A null or empty-string edit is passed as DBNull, the same as an unset
                    // attribute; whitespace-only strings pass through unchanged.
                    if (editedValue == null || (editedValue is string && ((string)editedValue).Equals("")))
                    {
                        parameterValues[index] = DBNull.Value;
                    }
                    else
                    {
                        parameterValues[index] = editedValue;
                    }
                    continue;
                }
                // A variable with no matching attribute in the entity's set becomes DBNull rather
                // than failing.
                var attributeValue = entity.AttributeSet.GetAttribute(name);
                if (attributeValue == null)
                {
                    parameterValues[index] = DBNull.Value;
                    continue;
                }
                parameterValues[index] = attributeValue.IsSet ? attributeValue.Value : DBNull.Value;
            }
            try
            {
                // On any exception result stays null; unlike EvaluateValueExpression, this method
                // tolerates a null error list.
                result = tree.Evaluate(parameterValues);
            }
            catch (EvaluateException exception)
            {
                if (errors != null)
                {
                    errors.Add(exception.Message);
                }
            }
            catch (Exception exception)
            {
                if (errors != null)
                {
                    errors.Add(exception.Message);
                }
            }
            return result;
        }
    }
}
