/*
 * Opens the transport to the selected device. On entry it raises the connecting callback and
 * queues OpenCommunicationChannel. That method creates the device stream, wraps it in a
 * StreamConnection stored on the context and moves to InitializingManagerState. Any exception in
 * that sequence disposes whatever was created, clears the connection and moves to
 * FailedManagerState with StreamOpenFailed.
 */
namespace Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity.State
{
    using System;
    using System.IO;
    using GalneNix.CoralReef;
    using GalneNix.CoralReef.Connections;
    using GalneNix.CoralReef.DeviceCatalog;

    internal class ConnectingManagerState : ReceiverWorkflowManagerStateBase, IStateEnterable
    {
        private readonly Action<ISupportedDevice> _raiseReceiverConnecting;

        public ConnectingManagerState(Action<ISupportedDevice> raiseReceiverConnecting)
        {
            _raiseReceiverConnecting = raiseReceiverConnecting;
        }

        public void Entered()
        {
            Log.Instance<ConnectingManagerState>(this).Trace("Entered");

            _raiseReceiverConnecting(Context.SelectedDevice);

            // Two-minute execution timeout, two-second time-to-live.
            Context.RunLater(OpenCommunicationChannel, "OpenCommunicationChannel", TimeSpan.FromMinutes(2), TimeSpan.FromSeconds(2));
        }

        void OpenCommunicationChannel()
        {
            Log.Instance<ConnectingManagerState>(this).Trace("Opening Communications");

            // Declared outside the try so the catch can dispose a stream that was created before
            // the StreamConnection constructor failed.
            Stream connectionStream = null;
            try
            {
                connectionStream = Context.SelectedDevice.Create();
                Context.Connection = new StreamConnection(connectionStream);

                // The change happens inside the try, so an exception thrown from
                // InitializingManagerState's Entered is also caught here and becomes a
                // StreamOpenFailed failure.
                Context.ChangeTo<InitializingManagerState>();
            }
            catch (Exception e)
            {
                Log.Instance<ConnectingManagerState>(this).Error(string.Format("Failed to open comms to {0}", Context.SelectedDevice), e);

                if (Context.Connection != null)
                {
                    Context.Connection.Dispose(); // also disposes the connectionStream if assigned
                    Context.Connection = null;
                }

                if (connectionStream != null)
                {
                    connectionStream.Dispose();
                    connectionStream = null;
                }

                Context.ChangeTo<FailedManagerState, FailureReason>(FailureReason.StreamOpenFailed);
            }
        }
    }
}
