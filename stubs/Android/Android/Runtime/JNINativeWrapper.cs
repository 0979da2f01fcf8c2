// Stand-in for Mono.Android's Android.Runtime.JNINativeWrapper: makes the delegates Java calls back through.
using System;

namespace Android.Runtime
{
    public static class JNINativeWrapper
    {
        /// <summary>
        /// The runtime wraps the callback so that exceptions go back to Java; with no JVM here nothing
        /// calls back, so the delegate is handed on as it is.
        /// </summary>
        public static Delegate CreateDelegate(Delegate dlg)
        {
            return dlg;
        }
    }
}
