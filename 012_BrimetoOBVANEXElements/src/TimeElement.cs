using System;

namespace Brimeto.OBVANEX.Elements
{
    /// <summary>
    /// Time-only variant; its Format shows the time part.
    /// </summary>
    public class TimeElement : DateTimeElement
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeElement"/> class.
        /// </summary>
        /// <param name="caption">The caption.</param>
        /// <param name="dateTime">The date time.</param>
        /// <param name="dataTimeFormat">The format to use to format the date and time.</param>
        /// <param name="minimum">The smallest allowed date and time.</param>
        /// <param name="maximum">The largest allowed date and time.</param>
        /// <param name="addDefaultValue">Whether it will auto add default value or not.</param>
        public TimeElement(string caption, DateTime? dateTime, string dataTimeFormat, DateTime? minimum, DateTime? maximum, bool addDefaultValue = false)
            : base(caption, null, dataTimeFormat, minimum, maximum, addDefaultValue)
        {
            // Reassigned after the base constructor was given null, which with addDefaultValue has
            // already stored the current time.
            this.DateTimeValue = dateTime;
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
                // The 24-hour clock, so 14:05 shows as "14 05".
                return dateTime.ToString("HH mm");
            }

            return dateTime.ToString(this.DateTimeFormat);
        }

        #endregion Protected Methods
    }
}
