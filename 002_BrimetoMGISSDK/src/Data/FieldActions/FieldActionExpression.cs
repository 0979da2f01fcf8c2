using System.Xml.Serialization;
using USP.Express.Pro;
using USP.Express.Pro.Exceptions;

namespace Brimeto.MGISSDK.Data.FieldActions
{
    /// <summary>
    /// A rule of a step, as written in the form: a usage expression gives an AttributeUse name, a
    /// value expression the attribute's value. Its variables are attribute names. Tree is the
    /// compiled rule, null for an empty text or one that does not compile.
    /// </summary>
    public class FieldActionExpression
    {
        private string _text;
        private ExpressionTree _tree;
        private bool _compiled;

        [XmlText]
        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                _tree = null;
                _compiled = false;
            }
        }

        [XmlIgnore]
        public ExpressionTree Tree
        {
            get
            {
                string error;
                if (!_compiled)
                    Compile(out error);
                return _tree;
            }
        }

        /// <summary>
        /// Compiles the text; false with the parser's message when it does not compile.
        /// </summary>
        internal bool Compile(out string error)
        {
            error = null;
            _compiled = true;
            _tree = null;
            if (string.IsNullOrEmpty(_text))
                return true;
            try
            {
                _tree = new ExpressionTree(_text);
                return true;
            }
            catch (EvaluateException e)
            {
                error = e.Message;
                return false;
            }
        }
    }
}
