// Stand-in for Mono.Android's Android.Content.BroadcastReceiver: receives the intents broadcast to
// the filters it was registered with (Context.RegisterReceiver).
using System;
using Android.Runtime;

namespace Android.Content
{
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver()
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
        }

        public abstract void OnReceive(Context context, Intent intent);
    }
}
