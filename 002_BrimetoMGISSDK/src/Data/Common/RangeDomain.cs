/*
 * Checks entered numbers and dates against an inclusive minimum and maximum held as untyped
 * objects. Each check returns whether the value passes and sets an error message, which stays null
 * when it does.
 */
using System;
using System.Globalization;

namespace Brimeto.MGISSDK.Data.Common
{
    /// <summary>
    /// The lowest and highest value a number or date attribute may take, both allowed.
    /// </summary>
    public class RangeDomain : Domain
    {
        public override DomainType DomainType { get { return DomainType.Range; } }

        public object MinValue { get; set; }
        public object MaxValue { get; set; }

        /// <summary>
        /// Checks a number as entered (current culture); an empty text passes.
        /// </summary>
        public bool IsValid(string value, out string errorMessage)
        {
            errorMessage = null;
            // A null or blank entry is valid whatever the bounds.
            if (string.IsNullOrEmpty(value))
                return true;
            double number;
            // The text is read in the current culture, but the bounds are read in the invariant
            // culture. Under a culture with a comma decimal separator, "1,5" reads as 1.5. Float
            // style allows a sign and an exponent but no group separators, so "1,000" fails under
            // en-US.
            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out number))
            {
                errorMessage = string.Format("'{0}' is not a number", value);
                return false;
            }
            // A null bound converts to 0.
            double min = Convert.ToDouble(MinValue, CultureInfo.InvariantCulture);
            double max = Convert.ToDouble(MaxValue, CultureInfo.InvariantCulture);
            // Both ends are allowed: with bounds 0 and 10, 10 passes and 10.01 fails.
            if (number < min || number > max)
            {
                errorMessage = string.Format(CultureInfo.CurrentCulture, "must be between {0} and {1}", min, max);
                return false;
            }
            return true;
        }

        public bool IsValid(DateTime value, out string errorMessage)
        {
            errorMessage = null;
            DateTime min = Convert.ToDateTime(MinValue, CultureInfo.InvariantCulture);
            DateTime max = Convert.ToDateTime(MaxValue, CultureInfo.InvariantCulture);
            // The time of day counts in the comparison, though the message shows dates only.
            if (value < min || value > max)
            {
                errorMessage = string.Format(CultureInfo.CurrentCulture, "must be between {0:d} and {1:d}", min, max);
                return false;
            }
            return true;
        }
    }
}
