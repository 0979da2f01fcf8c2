// Stand-in for Mono.Android's Android.Content.Context: the Java application context, its resources
// and the broadcast receivers registered with it.
using System;
using System.Collections.Generic;
using Android.Content.Res;
using Android.Runtime;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        private static readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> receivers = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();

        protected Context(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public virtual Resources Resources { get; } = new Resources();

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (receivers)
            {
                receivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));
            }

            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (receivers)
            {
                receivers.RemoveAll(entry => entry.Key == receiver);
            }
        }

        /// <summary>
        /// Hands the intent to every receiver registered for its action, on the calling thread.
        /// </summary>
        public void SendBroadcast(Intent intent)
        {
            List<KeyValuePair<BroadcastReceiver, IntentFilter>> targets;
            lock (receivers)
            {
                targets = receivers.FindAll(entry => entry.Value.HasAction(intent.Action));
            }

            foreach (var target in targets)
            {
                target.Key.OnReceive(this, intent);
            }
        }
    }
}
