using System;
using System.Globalization;

namespace Brimeto.OBVANEX.Elements
{
    /// <summary>
    /// Tri-state checkbox: true, false, or null for not yet answered.
    /// </summary>
    public class CheckboxElement : Element
    {
        #region Constructors

        /// <summary>
        /// Construct a CheckboxElement
        /// </summary>
        /// <param name="caption"></param>
        public CheckboxElement(string caption) : base(caption)
        {
        }

        /// <summary>
        /// Construct a checkbox element with state
        /// </summary>
        /// <param name="caption"></param>
        /// <param name="isChecked"></param>
        public CheckboxElement(string caption, bool? isChecked) : base(caption)
        {
            this._value = isChecked;
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Gets or sets the value. This is a boolean object which can be checked or not checked.
        /// </summary>
        /// <value>The value. True if checked, false if not. Can be null.</value>
        public override object Value
        {
            get
            {
                return BooleanValue;
            }
            set
            {
                // Null stays null rather than becoming false; other values go through
                // Convert.ToBoolean, so the string "True" maps to true and an unconvertible string
                // throws FormatException.
                BooleanValue = value != null ? new bool?(Convert.ToBoolean(value, CultureInfo.InvariantCulture)) : new bool?();
            }
        }

        /// <summary>
        /// Gets or sets the boolean value. This is a boolean object which can be checked or not checked.
        /// </summary>
        /// <value>The boolean value. True if checked, false if not. Can be null.</value>
        public bool? BooleanValue
        {
            get
            {
                return _value;
            }
            set
            {
                // ValueChanged fires only on an actual change, including null to false, so
                // assigning the same state twice raises nothing.
                if (_value != value)
                {
                    _value = value;
                    this.RaiseValueChanged();
                }
            }
        }

        /// <summary>
        /// Internal boolean value.
        /// </summary>
        private bool? _value;

        #endregion Public Properties
    }
}
