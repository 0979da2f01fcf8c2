using System;

namespace Brimeto.OBVANEX.Elements
{
    /// <summary>
    /// Date-only variant; its Format drops the time part.
    /// </summary>
    public class DateElement : DateTimeElement
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DateElement"/> class.
        /// </summary>
        /// <param name="caption">The caption.</param>
        /// <param name="dateTime">The date time.</param>
        /// <param name="dataTimeFormat">The format to use to format the date and time.</param>
        /// <param name="minimum">The smallest allowed date and time.</param>
        /// <param name="maximum">The largest allowed date and time.</param>
        /// <param name="addDefaultValue">Whether it will auto add default value or not.</param>
        public DateElement(string caption, DateTime? dateTime, string dataTimeFormat, DateTime? minimum, DateTime? maximum, bool addDefaultValue = false)
            : base(caption, null, dataTimeFormat, minimum, maximum, addDefaultValue)
        {
            // The base constructor was given null so formatting would wait until this instance
            // exists; with addDefaultValue it has already stored the current time before this
            // assignment.
            this.DateTimeValue = dateTime;
        }

        /// <summary>
        /// A date in the long format, with no limits.
        /// </summary>
        public DateElement(string caption, DateTime? dateTime)
            : this(caption, dateTime, null, null, null)
        {
        }

        #endregion Public Constructors

        #region Protected Methods

        /// <summary>
        /// Formats the specified date and time for this element.
        /// </summary>
        /// <param name="dateTime">The date and time.</param>
        /// <returns>The formatted string.</returns>
        protected override string Format(DateTime dateTime)
        {
            if (string.IsNullOrEmpty(this.DateTimeFormat))
            {
                // Long date with no time, for example "05 March 2024".
                return dateTime.ToString("dd MMMM yyyy");
            }
            else if (this.DateTimeFormat.Equals("dd:MMM:yyyy"))
            {
                // Same special case as the base: this exact string means the culture's short date.
                return dateTime.ToShortDateString();
            }

            return dateTime.ToString(this.DateTimeFormat);
        }

        #endregion Protected Methods
    }
}
