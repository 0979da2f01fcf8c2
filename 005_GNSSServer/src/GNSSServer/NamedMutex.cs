/*
 * Holds a native named-mutex handle obtained through Native.GetNamedMutex, and releases it through
 * Native.ReleaseNamedMutex when Close or Dispose is called.
 */
using System;
using GalneNix.Win32;

namespace GNSSServer
{
    class NamedMutex : IDisposable
    {
        IntPtr _mutexHandle = IntPtr.Zero;
        public NamedMutex(bool initiallyOwned, string name, out Boolean createdNew)
        {
            _mutexHandle = Native.GetNamedMutex(initiallyOwned, name, out createdNew);
        }

        public void Close()
        {
            Dispose();
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Clearing the handle after release turns any later Close or Dispose call into a
            // no-op.
            if (IntPtr.Zero == _mutexHandle)
                return;

            Native.ReleaseNamedMutex(_mutexHandle);
            _mutexHandle = IntPtr.Zero;
        }

        #endregion
    }
}
