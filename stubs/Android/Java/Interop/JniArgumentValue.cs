// Stand-in for Java.Interop's JniArgumentValue: one JNI call argument (a jvalue).
using System;
using System.Runtime.InteropServices;

namespace Java.Interop
{
    /// <summary>
    /// Only int and IntPtr; Java.Interop's takes every primitive.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct JniArgumentValue
    {
        [FieldOffset(0)] private IntPtr l;
        [FieldOffset(0)] private int i;

        public JniArgumentValue(IntPtr value)
        {
            i = 0;
            l = value;
        }

        public JniArgumentValue(int value)
        {
            l = IntPtr.Zero;
            i = value;
        }
    }
}
