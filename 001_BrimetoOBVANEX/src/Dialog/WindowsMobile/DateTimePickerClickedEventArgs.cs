using System;

namespace Brimeto.OBVANEX.Dialog.WindowsMobile
{
    /// <summary>
    /// This class is used to return the selected date time value from the
    /// DateTime Picker Control
    /// </summary>
    public class DateTimePickerClickedEventArgs : EventArgs
    {
        /// <summary>
        /// The setter is private, so the value is fixed when the event args are created.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly")]
        public DateTime? DateTimeValue { get; private set; }

        /// <summary>
        /// Null means the picker was cancelled; any other value is the selected date.
        /// </summary>
        public DateTimePickerClickedEventArgs(DateTime? datetime)
        {
            DateTimeValue = datetime;
        }
    }
}
