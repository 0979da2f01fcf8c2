// Stand-in for OpenNETCF.Threading.EventWaitHandle: Windows CE events through the coredll stand-in (stubs/coredll), so a named event is shared with other processes.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace OpenNETCF.Threading
{
    /// <summary>
    /// An event in the coredll stand-in: unnamed ones live in this process, named ones are found
    /// by every process that opens the same name.
    /// </summary>
    public class EventWaitHandle
    {
        private const int ERROR_ALREADY_EXISTS = 183;
        private const uint EVENT_RESET = 2;
        private const uint EVENT_SET = 3;
        private const uint WAIT_OBJECT_0 = 0;

        private readonly IntPtr _handle;

        public EventWaitHandle(bool initialState, EventResetMode mode)
        {
            _handle = CreateEvent(IntPtr.Zero, mode == EventResetMode.ManualReset, initialState, null);
        }

        public EventWaitHandle(bool initialState, EventResetMode mode, string name, out bool createdNew)
        {
            _handle = CreateEvent(IntPtr.Zero, mode == EventResetMode.ManualReset, initialState, name);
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
        /// Blocks until one of the events is signalled and returns its index (the lowest when
        /// several are); an auto-reset event that is returned is cleared.
        /// </summary>
        public static int WaitAny(EventWaitHandle[] waitHandles)
        {
            while (true)
            {
                for (int i = 0; i < waitHandles.Length; i++)
                {
                    if (WaitForSingleObject(waitHandles[i]._handle, 0) == WAIT_OBJECT_0)
                    {
                        return i;
                    }
                }
                Thread.Sleep(10);
            }
        }

        // libcoredll.so is found beside this assembly in the output of any project that
        // references stubs/coredll.
        [DllImport("libcoredll.so", SetLastError = true)]
        private static extern IntPtr CreateEvent(IntPtr attributes, bool manualReset, bool initialState, string name);

        [DllImport("libcoredll.so")]
        private static extern bool EventModify(IntPtr handle, uint function);

        [DllImport("libcoredll.so")]
        private static extern uint WaitForSingleObject(IntPtr handle, uint milliseconds);
    }
}
