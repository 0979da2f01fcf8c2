/*
 * Shared base for states that tear down the connection. On entry it queues CloseStream, which
 * disposes the context's connection and, for a StreamConnection, its underlying stream, then
 * clears the connection. Finally it calls the subclass's OnStreamClosed to choose the next state.
 */
namespace Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity.State
{
    using System;
    using System.IO;
    using GalneNix.CoralReef;
    using GalneNix.CoralReef.Connections;

    internal abstract class ClosingStreamStateBase : ReceiverWorkflowManagerStateBase
    {
        protected abstract void OnStreamClosed();

        protected void OnEntry()
        {
            // Subclasses call this from Entered; the close gets a four-minute execution timeout
            // and a two-second time-to-live.
            Context.RunLater(CloseStream, "CloseStream", TimeSpan.FromMinutes(4), TimeSpan.FromSeconds(2));
        }

        void CloseStream()
        {
            Log.Instance<ClosingStreamStateBase>(this).Debug("Closing the connection and it's underlying stream");
            Stream streamToDispose = null;

            if (Context.Connection != null)
            {
                Log.Instance<ClosingStreamStateBase>(this).Trace("Disposing Connection");

                // The stream reference is taken before the connection is disposed and cleared; for
                // other connection types no separate stream is disposed.
                var streamConnection = Context.Connection as StreamConnection;
                if (streamConnection != null)
                {
                    streamToDispose = streamConnection.Stream;
                }

                Context.Connection.Dispose();
                Context.Connection = null;
            }

            if (streamToDispose != null)
            {
                Log.Instance<ClosingStreamStateBase>(this).Trace("Disposing Stream");
                streamToDispose.Dispose();
                streamToDispose = null;
            }

            Log.Instance<ClosingStreamStateBase>(this).Trace("Calling OnStreamClosed");
            // Called even when there was no connection to close, so the workflow still moves on.
            OnStreamClosed();
        }
    }
}
