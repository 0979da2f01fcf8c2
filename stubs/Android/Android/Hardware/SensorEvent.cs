// Stand-in for Mono.Android's Android.Hardware.SensorEvent: a Java sensor reading.
using System;
using Android.Runtime;

namespace Android.Hardware
{
    public class SensorEvent : Java.Lang.Object
    {
        internal SensorEvent(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }
}
