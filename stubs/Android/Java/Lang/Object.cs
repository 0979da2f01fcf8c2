// Stand-in for Mono.Android's Java.Lang.Object: the managed peer of a Java object, found again by its handle.
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Runtime;
using Java.Interop;

namespace Java.Lang
{
    public partial class Object : IJavaObject, IJavaPeerable
    {
        private static readonly JniPeerMembers members = new XAPeerMembers("java/lang/Object", typeof(Object));
        private static readonly Dictionary<IntPtr, Object> peers = new Dictionary<IntPtr, Object>();

        private IntPtr handle;

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            SetHandle(handle, transfer);
        }

        public IntPtr Handle => handle;

        public JniObjectReference PeerReference => new JniObjectReference(handle);

        public virtual JniPeerMembers JniPeerMembers => members;

        protected virtual IntPtr ThresholdClass => members.JniPeerType.PeerReference.Handle;

        protected virtual Type ThresholdType => members.ManagedPeerType;

        /// <summary>
        /// Binds this peer to a Java object, so that GetObject finds it by the handle.
        /// </summary>
        protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            lock (peers)
            {
                if (handle != IntPtr.Zero)
                    peers.Remove(handle);
                handle = value;
                if (handle != IntPtr.Zero)
                    peers[handle] = this;
            }
        }

        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
        {
            return GetObject<T>(handle, transfer);
        }

        /// <summary>
        /// The peer bound to the handle; a handle without one gets a new peer of type T.
        /// </summary>
        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
        {
            if (handle == IntPtr.Zero)
                return null;
            lock (peers)
            {
                if (peers.TryGetValue(handle, out Object peer))
                    return (T)(object)peer;
            }
            return (T)Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { handle, transfer }, null);
        }

        public void Dispose()
        {
            SetHandle(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
        }
    }
}
