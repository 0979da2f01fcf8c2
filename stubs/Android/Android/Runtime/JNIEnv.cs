// Stand-in for Mono.Android's Android.Runtime.JNIEnv as far as Java arrays go: with no JVM, a Java array is a copy of the managed one kept under a handle of its own.
using System;
using System.Collections.Generic;
using Java.Interop;

namespace Android.Runtime
{
    public static class JNIEnv
    {
        private static readonly Dictionary<IntPtr, Array> arrays = new Dictionary<IntPtr, Array>();

        public static IntPtr NewArray(float[] array)
        {
            if (array == null)
                return IntPtr.Zero;
            IntPtr handle = JniObjectReference.CreateNew().Handle;
            lock (arrays)
                arrays[handle] = (Array)array.Clone();
            return handle;
        }

        /// <summary>
        /// A managed copy of the Java array.
        /// </summary>
        public static Array GetArray(IntPtr array_ptr, JniHandleOwnership transfer, Type element_type)
        {
            if (array_ptr == IntPtr.Zero)
                return null;
            lock (arrays)
            {
                Array array = arrays[array_ptr];
                Array copy = Array.CreateInstance(element_type, array.Length);
                Array.Copy(array, copy, array.Length);
                return copy;
            }
        }

        public static void DeleteLocalRef(IntPtr jobject)
        {
            lock (arrays)
                arrays.Remove(jobject);
        }
    }
}
