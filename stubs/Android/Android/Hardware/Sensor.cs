// Stand-in for Mono.Android's Android.Hardware.Sensor: a Java sensor object.
using System;
using Android.Runtime;

namespace Android.Hardware
{
    public sealed class Sensor : Java.Lang.Object
    {
        internal Sensor(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }
}
