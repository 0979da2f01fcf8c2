// Part of the Java.Interop stand-in (no such type in Java.Interop): one call that reached the JNI layer.
using System;

namespace Java.Interop
{
    public sealed class JniInvocation
    {
        internal JniInvocation(string name, string signature, IntPtr self)
        {
            Name = name;
            Signature = signature;
            Self = self;
        }

        /// <summary>
        /// Java method name; "&lt;init&gt;" for a constructor.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// JNI signature, such as "(I)V".
        /// </summary>
        public string Signature { get; }

        /// <summary>
        /// Handle of the Java object the call was made on.
        /// </summary>
        public IntPtr Self { get; }
    }
}
