// Part of the Mono.Android stand-in's Java.Lang.Object: a C# subclass, such as a listener, gets a Java peer of its own.
using Android.Runtime;
using Java.Interop;

namespace Java.Lang
{
    public partial class Object
    {
        /// <summary>
        /// Creates the Java object that stands for this one: with no JVM, it is a new handle.
        /// </summary>
        public Object()
        {
            SetHandle(JniObjectReference.CreateNew().Handle, JniHandleOwnership.TransferLocalRef);
        }
    }
}
