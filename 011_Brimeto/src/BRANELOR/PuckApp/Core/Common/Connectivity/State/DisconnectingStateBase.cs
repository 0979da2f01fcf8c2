/*
 * Shared base for states that shut down the GNSS engine. On entry it raises the disconnecting
 * callback and queues a call to the engine's Disconnect. Subclasses react to the engine's
 * disconnected event to pick the next state.
 */
namespace Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity.State
{
    using System;
    using GalneNix.CoralReef;
    using GalneNix.CoralReef.DeviceCatalog;
    using GalneNix.Oyster;

    internal class DisconnectingStateBase : ReceiverWorkflowManagerStateBase
    {
        private readonly Action<ISupportedDevice> _raiseDisconnecting;

        public DisconnectingStateBase(Action<ISupportedDevice> raiseDisconnecting)
        {
            _raiseDisconnecting = raiseDisconnecting;
        }

        protected void OnEntry()
        {
            _raiseDisconnecting(Context.SelectedDevice);

            // Twenty-second execution timeout, two-second time-to-live.
            Context.RunLater(CloseGNSSEngineConnection, "CloseGNSSEngineConnection", TimeSpan.FromSeconds(20), TimeSpan.FromSeconds(2));
        }

        void CloseGNSSEngineConnection()
        {
            Log.Instance<DisconnectingStateBase>(this).Trace("Disconnecting from GNSSEngine");
            Context.GnssEngine.Disconnect();
        }
    }
}
