using System;
using System.Runtime.InteropServices;

namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// A named event shared between processes, through the Windows CE event calls.
    /// </summary>
    public class NamedEvent : IDisposable
    {
        private const int ERROR_ALREADY_EXISTS = 183;
        private const uint EVENT_RESET = 2;
        private const uint EVENT_SET = 3;
        private const uint WAIT_OBJECT_0 = 0;

        private IntPtr _handle;

        /// <summary>
        /// Opens the event of that name, creating it in the given state when no process has it
        /// open; createdNew tells which happened.
        /// </summary>
        public NamedEvent(bool manualReset, bool initialState, string name, out bool createdNew)
        {
            _handle = CreateEvent(IntPtr.Zero, manualReset, initialState, name);
            if (_handle == IntPtr.Zero)
                throw new InvalidOperationException("Could not create the event " + name);
            createdNew = Marshal.GetLastWin32Error() != ERROR_ALREADY_EXISTS;
        }

        public void Set()
        {
            EventModify(_handle, EVENT_SET);
        }

        public void Reset()
        {
            EventModify(_handle, EVENT_RESET);
        }

        /// <summary>
        /// Waits up to the given milliseconds for the event; true when it was signalled.
        /// </summary>
        public bool Wait(int milliseconds)
        {
            return WaitForSingleObject(_handle, unchecked((uint)milliseconds)) == WAIT_OBJECT_0;
        }

        public void Dispose()
        {
            if (_handle != IntPtr.Zero)
            {
                CloseHandle(_handle);
                _handle = IntPtr.Zero;
            }
        }

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern IntPtr CreateEvent(IntPtr eventAttributes, bool manualReset, bool initialState, string name);

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern bool EventModify(IntPtr handle, uint function);

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern uint WaitForSingleObject(IntPtr handle, uint milliseconds);

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);
    }
}
