/*
 * Text element storing a string. The constructor writes the field directly, so no value-changed
 * event fires then, while later sets through Value or StringValue always raise it.
 */
using System;

namespace Brimeto.OBVANEX.Elements
{
    public class StringElement : Element
    {
        #region Constructor(s)
        public StringElement (string caption, string value = null)
            : base(caption)
        {
            this._stringValue = value;
        }

        /// <summary>
        /// A row that runs the handler when it is clicked.
        /// </summary>
        public StringElement (string caption, string value, EventHandler clicked)
            : this(caption, value)
        {
            Clicked += clicked;
        }
        #endregion

        #region Property(ies)

        public override object Value
        {
            get => this.StringValue;
            // Null becomes an empty string here, but StringValue itself accepts null; a non-string
            // value throws InvalidCastException.
            set => this.StringValue = (value == null) ? string.Empty : (string) value;
        }

        public string StringValue
        {
            get => this._stringValue;
            set
            {
                this._stringValue = value;
                this.RaiseValueChanged();
            }
        }
        #endregion

        #region Used on FormBuilder
        /// <summary>
        /// Plain flag with no effect inside this class.
        /// </summary>
        private bool _choiceIndicator;
        public bool ShowChoiceIndicator
        {
            get { return _choiceIndicator; }
            set { _choiceIndicator = value; }
        }
        #endregion

        /// <summary>
        /// Subclasses may write this directly, which skips the value-changed notification.
        /// </summary>
        protected string _stringValue;
    }
}
