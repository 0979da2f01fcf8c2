using System;

namespace Brimeto.MGISSDK.Utilities
{
    public interface IMainThreadInvoker
    {
        /// <summary>
        /// Performs an invoke on the main (UI) thread
        /// </summary>
        void InvokeOnMainThread(Action action);
    }
}
