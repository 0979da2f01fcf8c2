using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// Detects when the device is resumed from sleep.
    /// </summary>
    public class ResumeDetector : IDisposable
    {
        /// <summary>
        /// Invoked on the listener thread, not the caller's thread, and must be non-null because
        /// Run calls it without a check.
        /// </summary>
        private readonly Action _onResume;

        private IntPtr _msgQueue;

        private IntPtr _powerNotifications;

        private Thread _thread;

        private EventWaitHandle _waitHandle;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResumeDetector"/> class.
        /// </summary>
        /// <param name="onResume">A callback that is invoked when a
        /// resume event is detected.</param>
        public ResumeDetector(Action onResume)
        {
            _onResume = onResume;
        }

        /// <summary>
        /// Releases unmanaged resources.
        /// </summary>
        ~ResumeDetector()
        {
            Dispose(false);
        }

        /// <summary>
        /// Starts listening for resume events.
        /// </summary>
        public void Start()
        {
            // Start does nothing while a listener thread exists. Stop clears _thread so that Start
            // can run again.
            if (_thread != null)
            {
                return;
            }

            // create message queue

            NativeMethods.MsgQOptions mqOptions = new NativeMethods.MsgQOptions();
            // 5 × 4 = 20 bytes, the size of the five 32-bit fields of MsgQOptions. Keep this in
            // step with that struct.
            mqOptions.Size = sizeof(uint) * 5;
            mqOptions.Flags = 0x00000001;
            mqOptions.MaxMessages = 32;
            mqOptions.MaxMessage = 4096;
            mqOptions.ReadAccess = 1;
            _msgQueue = NativeMethods.CreateMsgQueue("MsgQueue", ref mqOptions);

            // request power notifications

            if (_msgQueue != IntPtr.Zero)
            {
                // Requested only when the queue was created. Run exits at once if either handle is
                // still zero.
                _powerNotifications = NativeMethods.RequestPowerNotifications(_msgQueue, 0x00000002);
            }

            // create thread

            _waitHandle = new EventWaitHandle(false, EventResetMode.ManualReset);
            // The thread starts even when native setup failed. It then returns immediately, so
            // Stop's Join does not block.
            _thread = new Thread(Run);
            _thread.Priority = ThreadPriority.BelowNormal;
            _thread.Start();

            // Keeps this object reachable until the native handles are stored, so the finalizer
            // cannot release them partway through setup.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Stops listening for resume events.
        /// </summary>
        public void Stop()
        {
            // The thread is signalled and joined before the native handles are released.
            if (_thread != null)
            {
                _waitHandle.Set();
                // Run checks the stop event once per native wait, so Join can block for about one
                // second, the 1000 ms timeout.
                _thread.Join();
                _waitHandle.Close();
                _thread = null;
                _waitHandle = null;
            }

            DisposeNativeObjects();
        }

        /// <summary>
        /// Disposes native objects.
        /// </summary>
        private void DisposeNativeObjects()
        {
            if (_powerNotifications != IntPtr.Zero)
            {
                NativeMethods.StopPowerNotifications(_powerNotifications);
                _powerNotifications = IntPtr.Zero;
            }

            if (_msgQueue != IntPtr.Zero)
            {
                NativeMethods.CloseMsgQueue(_msgQueue);
                _msgQueue = IntPtr.Zero;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// The thread function.
        /// </summary>
        private void Run()
        {
            if (_msgQueue == IntPtr.Zero || _powerNotifications == IntPtr.Zero)
            {
                return;
            }
            
            // The 1 ms wait only polls the stop signal. The loop is paced by the 1000 ms native
            // wait below.
            while (!_waitHandle.WaitOne(1, false))
            {
                if (NativeMethods.WaitForSingleObject(_msgQueue, 1000) == 0)
                {
                    byte[] buffer = new byte[512];
                    uint bytesRead = 0;
                    uint flags = 0;
                    // Reached only after the queue has signalled, so the unbounded timeout does
                    // not block on an idle queue. Any message read counts as a resume, and the
                    // buffer content is not inspected.
                    if (NativeMethods.ReadMsgQueue(_msgQueue, buffer, (uint)buffer.Length, ref bytesRead, UInt32.MaxValue, ref flags))
                    {
                        _onResume();
                    }
                }
            }
        }

        /// <summary>
        /// Releases all resources used by the resume detector.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the resources used by the resume detector.
        /// </summary>
        /// <param name="disposing">True is called called by <see cref="Dispose"/>.
        /// False if called by destructor.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Stop();
            }
            else
            {
                // The finalizer path only releases native handles. It does not touch the thread or
                // the wait handle.
                DisposeNativeObjects();
            }
        }

        /// <summary>
        /// Native methods.
        /// </summary>
        private static class NativeMethods
        {
            public struct MsgQOptions
            {
                public UInt32 Size;
                public UInt32 Flags;
                public UInt32 MaxMessages;
                public UInt32 MaxMessage;
                public int ReadAccess;
            }

            [DllImport("coredll.dll", SetLastError = true)]
            public static extern int WaitForSingleObject(IntPtr handle, int wait);

            [DllImport("coredll.dll")]
            public static extern IntPtr RequestPowerNotifications(IntPtr hMsgQ, uint flags);

            [DllImport("coredll.dll")]
            public static extern uint StopPowerNotifications(IntPtr hNotification);

            [DllImport("coredll.dll")]
            public static extern IntPtr CreateMsgQueue(string name, ref MsgQOptions options);

            [DllImport("coredll.dll")]
            public static extern bool ReadMsgQueue(IntPtr hMsgQ, byte[] lpBuffer, uint cbBufSize, ref uint lpNumRead, uint dwTimeout, ref uint pdwFlags);

            [DllImport("coredll.dll")]
            public static extern int CloseMsgQueue(IntPtr hMsgQ);
        }
    }
}
