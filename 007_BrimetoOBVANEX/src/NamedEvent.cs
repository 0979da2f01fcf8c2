using System;
using System.Runtime.InteropServices;

namespace Brimeto.OBVANEX
{
    /// <summary>
    /// A named event shared by name with the calling application (Start, Finished and Exit), over
    /// the Windows CE event calls so that it reaches the other process.
    /// </summary>
    internal class NamedEvent
    {
        private const int ERROR_ALREADY_EXISTS = 183;
        private const uint EVENT_SET = 3;

        private IntPtr _handle;

        public NamedEvent(bool manualReset, bool initialState, string name, ref bool createdNew)
        {
            _handle = CreateEvent(IntPtr.Zero, manualReset ? 1 : 0, initialState ? 1 : 0, name);
            createdNew = Marshal.GetLastWin32Error() != ERROR_ALREADY_EXISTS;
        }

        public void Set()
        {
            EventModify(_handle, EVENT_SET);
        }

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern IntPtr CreateEvent(IntPtr lpEventAttributes, int bManualReset, int bInitialState, string lpName);

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern int EventModify(IntPtr hEvent, uint function);
    }
}
