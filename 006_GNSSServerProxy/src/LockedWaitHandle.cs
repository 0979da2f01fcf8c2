using System.Threading;

namespace GNSSServerProxy
{
    /// <summary>
    /// An event that several threads use while one of them may close it. Once closed it reads as
    /// set, so loops waiting for it end, and Set, Reset and Close do nothing.
    /// </summary>
    public class LockedWaitHandle
    {
        private readonly object _access = new object();
        private EventWaitHandle _handle;

        public LockedWaitHandle(EventWaitHandle handle)
        {
            _handle = handle;
        }

        public bool WaitOne(int millisecondsTimeout, bool exitContext)
        {
            EventWaitHandle handle;
            lock (_access)
                handle = _handle;
            if (handle == null)
                return true;
            try
            {
                return handle.WaitOne(millisecondsTimeout, exitContext);
            }
            catch (System.ObjectDisposedException)
            {
                return true;
            }
        }

        public void Set()
        {
            lock (_access)
                if (_handle != null)
                    _handle.Set();
        }

        public void Reset()
        {
            lock (_access)
                if (_handle != null)
                    _handle.Reset();
        }

        public void Close()
        {
            lock (_access)
            {
                if (_handle != null)
                {
                    _handle.Set();
                    _handle.Close();
                }
                _handle = null;
            }
        }
    }
}
