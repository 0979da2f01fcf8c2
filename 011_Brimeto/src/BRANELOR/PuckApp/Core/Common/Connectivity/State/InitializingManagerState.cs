/*
 * Hands the open connection to the GNSS engine and waits for the outcome. On entry it resets the
 * failure reason, raises the initializing callback and queues the engine Connect. Connect-failed
 * and timeout events only record a more specific reason. The state leaves on the engine's
 * disconnected event, to FailedManagerState with the last recorded reason. It also leaves on the
 * connected event, which stores the reported device ID as the model and moves to
 * InitializedManagerState, or to FailedNotSupportedManagerState when the model is null.
 */
namespace Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity.State
{
    using System;
    using GalneNix.CoralReef;
    using GalneNix.CoralReef.DeviceCatalog;
    using GalneNix.Oyster.GNSS;
    using Settings;

    internal class InitializingManagerState : ReceiverWorkflowManagerStateBase, IStateEnterable
    {
        private readonly Action<ISupportedDevice> _raiseInitializing;
        private readonly IApplicationPaths _paths;

        /// <summary>
        /// Starts at the default set in Entered and is replaced by later events; the last event
        /// before the disconnect wins, e.g. connect-failed then timeout reports GNSSTimeout.
        /// </summary>
        private FailureReason _disconnectReason;

        public InitializingManagerState(Action<ISupportedDevice> raiseInitializing, IApplicationPaths paths)
        {
            _raiseInitializing = raiseInitializing;
            _paths = paths;
        }

        public void Entered()
        {
            _disconnectReason = FailureReason.ReceiverDisconnectedBeforeConnectionCompleted;

            _raiseInitializing(Context.SelectedDevice);

            // One-second execution timeout, two-second time-to-live.
            Context.RunLater(StartGNSSEngine, "StartGNSSEngine", TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(2));
        }

        void StartGNSSEngine()
        {
            Log.Instance<InitializingManagerState>(this).Trace("Changing GNSS Engine to use the Connection");
            Context.GnssEngine.Connect(Context.Connection);
        }

        internal override void OnGNSSEngineConnectFailed()
        {
            Log.Instance<InitializingManagerState>(this).Trace("GNSSEngineConnectFailed");

            _disconnectReason = FailureReason.GNSSFailedToConnect;
        }

        internal override void OnGNSSEngineTimeoutOccurred()
        {
            Log.Instance<InitializingManagerState>(this).Trace("GNSSEngineTimeout");

            _disconnectReason = FailureReason.GNSSTimeout;
        }

        internal override void OnGNSSEngineDisconnected()
        {
            Log.Instance<InitializingManagerState>(this).DebugFormat("GNSS Engine Disconnected, due to: {0}", _disconnectReason);
            Context.ChangeTo<FailedManagerState, FailureReason>(_disconnectReason);
        }

        internal override void OnGNSSEngineConnected(IReceiverInfo info, IReceiverCapabilities capabilities)
        {
            // The null test reads Model back after this assignment rather than testing the device
            // ID directly.
            Context.SelectedDevice.Model = info.DeviceID;

            if (Context.SelectedDevice.Model != null)
            {
                Log.Instance<InitializingManagerState>(this).InfoFormat("Identified receiver as {0}", info.DeviceID);
                Context.ChangeTo<InitializedManagerState>();
            }
            else
            {
                Log.Instance<InitializingManagerState>(this).Error("Cannot identify receiver.");
                Context.ChangeTo<FailedNotSupportedManagerState>();
            }
        }
    }
}
