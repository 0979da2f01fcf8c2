// Stand-in for Mono.Android's Android.App.Application: the one application context of the process.
using System;
using Android.Runtime;

namespace Android.App
{
    public class Application : Content.Context
    {
        private static readonly Application context = new Application();

        private Application()
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
        }

        public static Content.Context Context
        {
            get { return context; }
        }
    }
}
