using System;
using System.Globalization;

namespace Brimeto.OBVANEX.Elements
{
    /// <summary>
    /// Date-time field whose StringValue always mirrors DateTimeValue through Format.
    /// </summary>
    public class DateTimeElement : StringElement
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DateTimeElement"/> class.
        /// </summary>
        /// <param name="caption">The caption.</param>
        /// <param name="dateTime">The date time.</param>
        /// <param name="dateTimeFormat">The format to use to format the date and time.</param>
        /// <param name="minimum">The smallest allowed date and time.</param>
        /// <param name="maximum">The largest allowed date and time.</param>
        /// <param name="addDefaultValue">Whether it will auto add default value or not.</param>
        public DateTimeElement(string caption, DateTime? dateTime, string dateTimeFormat, DateTime? minimum, DateTime? maximum, bool addDefaultValue = false)
            : base(caption, null)
        {
            this.DateTimeFormat = dateTimeFormat;
            // Must be assigned before DateTimeValue, because the setter reads it to decide whether
            // a null becomes the current time.
            this.addDefaultValue = addDefaultValue;
            // This runs the virtual Format before a subclass constructor body, which is why
            // DateElement and TimeElement assign the value again after passing null here.
            this.DateTimeValue = dateTime;
            this.DateTimeMinimum = minimum;
            this.DateTimeMaximum = maximum;
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value. Must be a DateTime</value>
        public override object Value
        {
            get
            {
                return this.DateTimeValue;
            }
            set
            {
                // Non-DateTime values throw InvalidCastException on the unboxing cast.
                this.DateTimeValue = value != null ? new DateTime?((DateTime)value) : null;
            }
        }

        /// <summary>
        /// Gets or sets the maximum date and time for this element.
        /// </summary>
        /// <value>The date time maximum.</value>
        public DateTime? DateTimeMaximum { get; protected set; }

        /// <summary>
        /// Gets or sets the minimum date and time for this element.
        /// </summary>
        /// <value>The date time minimum.</value>
        public DateTime? DateTimeMinimum { get; protected set; }

        /// <summary>
        /// Gets or sets the date and time for this element.
        /// </summary>
        /// <value>The date time value.</value>
        public DateTime? DateTimeValue
        {
            get
            {
                return this._value;
            }
            set
            {
                this._value = value;
                // Without a default, clearing the value blanks the displayed text and skips
                // formatting.
                if (this._value == null && !addDefaultValue)
                {
                    StringValue = string.Empty;
                    return;
                }
                else if (this._value == null && addDefaultValue)
                {
                    // With a default, null is replaced by the local time, so DateTimeValue never
                    // reads back as null in this mode.
                    this._value = DateTime.Now;
                }

                string formattedValue = this.Format(this._value.Value);
                // StringValue is reassigned only when the text differs, so setting an equal time
                // does not change the displayed text.
                if (formattedValue != StringValue)
                {
                    StringValue = formattedValue;
                }
            }
        }

        #endregion Public Properties

        #region Protected Fields

        /// <summary>
        /// The format to use to format the date and time for this element.
        /// </summary>
        protected readonly string DateTimeFormat;

        #endregion Protected Fields
        #region Auto Add Default Value Properties

        private readonly bool addDefaultValue;
        #endregion Auto Add Default Value

        #region Private Fields

        /// <summary>
        /// The date and time.
        /// </summary>
        private DateTime? _value;

        #endregion Private Fields

        #region Protected Methods

        /// <summary>
        /// Format the specified date and time for this element.
        /// </summary>
        /// <param name="dateTime">The date and time.</param>
        /// <returns>The formatted string.</returns>
        protected virtual string Format(DateTime dateTime)
        {
            if (string.IsNullOrEmpty(this.DateTimeFormat))
            {
                // No format gives a long date plus the current culture's short time, for example
                // "05 March 2024 - 14:30" in a 24-hour culture.
                return dateTime.ToString("dd MMMM yyyy") + " - " + dateTime.ToString(DateTimeFormatInfo.CurrentInfo.ShortTimePattern);
            }
            else if (this.DateTimeFormat.Equals("dd:MMM:yyyy"))
            {
                return dateTime.ToShortDateString();
            }

            // Any other string is a custom .NET format; an invalid pattern throws FormatException
            // from ToString.
            return dateTime.ToString(this.DateTimeFormat);
        }

        #endregion Protected Methods
    }
}
