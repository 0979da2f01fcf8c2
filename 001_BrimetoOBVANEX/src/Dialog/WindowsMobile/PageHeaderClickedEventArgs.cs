using System;

namespace Brimeto.OBVANEX.Dialog.WindowsMobile
{
    /// <summary>
    /// Event Arguments for a clicked page header button.
    /// </summary>
    public class PageHeaderClickedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the zero-based index of the clicked page header button.
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PageHeaderClickedEventArgs"/> class.
        /// </summary>
        /// <param name="index">The zero-based index of the clicked page header button.</param>
        public PageHeaderClickedEventArgs(int index)
        {
            // Stored as given with no range check, and the private setter fixes it afterwards;
            // handlers compare it against their own page count.
            Index = index;
        }
    }
}
