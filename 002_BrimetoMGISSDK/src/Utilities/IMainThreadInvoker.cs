using System;

namespace Brimeto.MGISSDK.Utilities
{
    public interface IMainThreadInvoker
    {
        /// <summary>
        /// Performs an invoke on the main (UI) thread
        /// </summary>
        void InvokeOnMainThread(Action action);

        /// <summary>
        /// Queues an action to run on the main (UI) thread and returns at once
        /// </summary>
        void BeginInvokeOnMainThread(Action action);
    }
}
