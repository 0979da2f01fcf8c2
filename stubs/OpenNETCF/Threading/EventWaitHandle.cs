// Stand-in for OpenNETCF.Threading.EventWaitHandle: an event over the coredll event calls, so named events are shared between processes.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace OpenNETCF.Threading
{
    public enum EventResetMode
    {
        AutoReset,
        ManualReset
    }

    public class EventWaitHandle : IDisposable
    {
        private const int ERROR_ALREADY_EXISTS = 183;
        private const uint EVENT_SET = 3;
        private const uint EVENT_RESET = 2;
        private const uint WAIT_OBJECT_0 = 0;
        private const int PollMilliseconds = 10;

        private IntPtr _handle;

        public EventWaitHandle(bool initialState, EventResetMode mode)
        {
            bool createdNew;
            Open(initialState, mode, null, out createdNew);
        }

        /// <summary>
        /// Opens the event of that name, creating it in the given state when no process has it
        /// open; createdNew tells which happened.
        /// </summary>
        public EventWaitHandle(bool initialState, EventResetMode mode, string name, out bool createdNew)
        {
            Open(initialState, mode, name, out createdNew);
        }

        private void Open(bool initialState, EventResetMode mode, string name, out bool createdNew)
        {
            _handle = CreateEvent(IntPtr.Zero, mode == EventResetMode.ManualReset, initialState, name);
            if (_handle == IntPtr.Zero)
                throw new InvalidOperationException("Could not create the event " + name);
            createdNew = Marshal.GetLastWin32Error() != ERROR_ALREADY_EXISTS;
        }

        public bool Set()
        {
            return EventModify(_handle, EVENT_SET);
        }

        public bool Reset()
        {
            return EventModify(_handle, EVENT_RESET);
        }

        /// <summary>
        /// Waits until one of the events is signalled and returns its index; an auto-reset event
        /// is reset by being taken.
        /// </summary>
        public static int WaitAny(EventWaitHandle[] waitHandles)
        {
            while (true)
            {
                for (int i = 0; i < waitHandles.Length; i++)
                {
                    if (WaitForSingleObject(waitHandles[i]._handle, 0) == WAIT_OBJECT_0)
                        return i;
                }
                Thread.Sleep(PollMilliseconds);
            }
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

        [DllImport("coredll.dll")]
        private static extern bool EventModify(IntPtr handle, uint function);

        [DllImport("coredll.dll")]
        private static extern uint WaitForSingleObject(IntPtr handle, uint milliseconds);

        [DllImport("coredll.dll")]
        private static extern bool CloseHandle(IntPtr handle);
    }
}
