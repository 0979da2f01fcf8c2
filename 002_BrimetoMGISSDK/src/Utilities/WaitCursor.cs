using System;
using System.Windows.Forms;

namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// Shows the wait cursor until disposed, then puts the previous cursor back.
    /// </summary>
    public class WaitCursor : IDisposable
    {
        private readonly Cursor _previous;

        public WaitCursor()
        {
            _previous = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            Cursor.Current = _previous;
        }
    }
}
