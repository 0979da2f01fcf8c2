// Stand-in for Java.Interop's JniObjectReference: a JNI reference to a Java object or class.
using System;
using System.Threading;

namespace Java.Interop
{
    public struct JniObjectReference
    {
        private static long lastHandle;

        public JniObjectReference(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }

        public bool IsValid => Handle != IntPtr.Zero;

        /// <summary>
        /// A reference to a new object: with no JVM, each one gets a handle no other object has.
        /// </summary>
        internal static JniObjectReference CreateNew()
        {
            return new JniObjectReference(new IntPtr(Interlocked.Increment(ref lastHandle)));
        }
    }
}
