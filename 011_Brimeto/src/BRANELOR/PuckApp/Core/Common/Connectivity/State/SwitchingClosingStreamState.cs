/*
 * Closes the current connection and then moves to a different receiver. The target passed on entry
 * is kept until the stream is closed. The old device is then reported as disconnected, and the
 * target becomes the selected device before ConnectingManagerState is entered.
 */
namespace Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity.State
{
    using System;
    using GalneNix.CoralReef;
    using GalneNix.CoralReef.DeviceCatalog;

    internal class SwitchingClosingStreamState : ClosingStreamStateBase, IStateEnterable<ISupportedDevice>
    {
        private ISupportedDevice _targetDevice;

        private readonly Action<ISupportedDevice> _raiseReceiverDisconnected;

        public SwitchingClosingStreamState(Action<ISupportedDevice> raiseReceiverDisconnected)
        {
            _raiseReceiverDisconnected = raiseReceiverDisconnected;
        }

        public void Entered(ISupportedDevice target)
        {
            // Stored before OnEntry queues the close, because OnStreamClosed runs later from that
            // queued work and needs the target.
            _targetDevice = target;

            OnEntry();
        }

        protected override void OnStreamClosed()
        {
            var disconnectedDevice = Context.SelectedDevice;
            Context.SelectedDevice = null;
            Log.Instance<SwitchingClosingStreamState>(this).DebugFormat("Raising Disconnect for old receiver: {0}", disconnectedDevice);
            _raiseReceiverDisconnected(disconnectedDevice);

            Log.Instance<SwitchingClosingStreamState>(this).DebugFormat("Starting connecting to new receiver: {0}", _targetDevice);
            // Set only after the old device's callback has been raised, and before the change,
            // because ConnectingManagerState reads the selected device in Entered.
            Context.SelectedDevice = _targetDevice;
            Context.ChangeTo<ConnectingManagerState>();
        }
    }
}
