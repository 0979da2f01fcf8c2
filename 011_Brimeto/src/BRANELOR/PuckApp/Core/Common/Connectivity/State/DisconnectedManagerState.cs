/*
 * Idle state. Entering it clears the selected device before raising the disconnected callback with
 * the device that was dropped. An establish-control request stores the new target as the selected
 * device and moves to ConnectingManagerState, which reads it on entry.
 */
namespace Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity.State
{
    using System;
    using GalneNix.CoralReef;
    using GalneNix.CoralReef.DeviceCatalog;

    internal class DisconnectedManagerState : ReceiverWorkflowManagerStateBase, IStateEnterable
    {
        private readonly Action<ISupportedDevice> _raiseReceiverDisconnected;

        public DisconnectedManagerState(Action<ISupportedDevice> raiseReceiverDisconnected)
        {
            _raiseReceiverDisconnected = raiseReceiverDisconnected;
        }

        public void Entered()
        {
            var disconnectedDevice = Context.SelectedDevice;
            Context.SelectedDevice = null;
            _raiseReceiverDisconnected(disconnectedDevice);
        }

        internal override bool OnEstablishControl(ISupportedDevice target)
        {
            Context.SelectedDevice = target;

            Context.ChangeTo<ConnectingManagerState>();
            return true;
        }
    }
}
