// Stand-in for the expression evaluator USP.Express.Pro: an expression's variables and its
// evaluation, handed on to DynamicExpresso (C#-like syntax).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DynamicExpresso;
using USP.Express.Pro.Exceptions;

namespace USP.Express.Pro
{
    public class Variable
    {
        public Variable(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>
    /// An expression whose unknown identifiers are its variables, in the order they first appear.
    /// Evaluate takes one value a variable; a null or DBNull value is an unset variable of type
    /// object. The expression is compiled for the value types of each call and kept per type list.
    /// </summary>
    public class ExpressionTree
    {
        private readonly Interpreter _interpreter = new Interpreter();
        private readonly Dictionary<string, Lambda> _compiled = new Dictionary<string, Lambda>();

        public ExpressionTree(string expression)
        {
            Text = expression;
            try
            {
                var names = _interpreter.DetectIdentifiers(expression).UnknownIdentifiers;
                Variables = new ReadOnlyCollection<Variable>(names.Select(name => new Variable(name)).ToList());
            }
            catch (Exception e)
            {
                throw new EvaluateException(e.Message, e);
            }
        }

        public string Text { get; private set; }

        public ReadOnlyCollection<Variable> Variables { get; private set; }

        public object Evaluate(object[] values)
        {
            if (values == null || values.Length != Variables.Count)
            {
                throw new EvaluateException(string.Format("The expression takes {0} values", Variables.Count));
            }

            var parameters = new Parameter[values.Length];
            for (int index = 0; index < values.Length; index++)
            {
                var value = values[index] is DBNull ? null : values[index];
                parameters[index] = new Parameter(Variables[index].Name, value == null ? typeof(object) : value.GetType(), value);
            }

            try
            {
                var key = string.Join(",", parameters.Select(p => p.Type.FullName));
                Lambda lambda;
                lock (_compiled)
                {
                    if (!_compiled.TryGetValue(key, out lambda))
                    {
                        lambda = _interpreter.Parse(Text, parameters);
                        _compiled[key] = lambda;
                    }
                }

                return lambda.Invoke(parameters);
            }
            catch (Exception e)
            {
                throw new EvaluateException(e.Message, e);
            }
        }
    }
}

namespace USP.Express.Pro.Exceptions
{
    public class EvaluateException : Exception
    {
        public EvaluateException(string message)
            : base(message)
        {
        }

        public EvaluateException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
