/*
 * Connected-and-ready state; entering it clears the timeout flag and raises the initialized
 * callback. A relinquish request starts a standard disconnect, and an establish request for a
 * different device starts a switch. An engine disconnect is treated as a failure whose reason
 * depends on whether a timeout was seen first.
 */
namespace Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity.State
{
    using System;
    using GalneNix.CoralReef;
    using GalneNix.CoralReef.DeviceCatalog;

    internal class InitializedManagerState : ReceiverWorkflowManagerStateBase, IStateEnterable
    {
        private readonly Action<ISupportedDevice> _raiseInitialized;

        /// <summary>
        /// Set by a timeout and read on the next disconnect. It is reset on each entry, so a
        /// timeout from an earlier session does not affect a later failure.
        /// </summary>
        private bool _timeoutOccurred;

        public InitializedManagerState(Action<ISupportedDevice> raiseInitialized)
        {
            _raiseInitialized = raiseInitialized;
        }

        public void Entered()
        {
            _timeoutOccurred = false;

            _raiseInitialized(Context.SelectedDevice);
        }

        internal override void OnGNSSEngineTimeoutOccurred()
        {
            Log.Instance<InitializedManagerState>(this).Trace("GNSS Engine Timeout Occured");

            _timeoutOccurred = true;
        }

        internal override void OnGNSSEngineDisconnected()
        {
            Log.Instance<InitializedManagerState>(this).Debug("GNSS Engine Disconnected");

            // For example, a timeout followed by a disconnect reports GNSSTimeout, while a
            // disconnect alone reports UnexpectedReceiverDisconnect.
            Context.ChangeTo<FailedManagerState, FailureReason>(_timeoutOccurred? FailureReason.GNSSTimeout: FailureReason.UnexpectedReceiverDisconnect);
        }

        internal override void OnRelinquishControl()
        {
            Log.Instance<InitializedManagerState>(this).Trace("RelinquishControl called");

            Context.ChangeTo<StandardDisconnectingManagerState>();
        }

        internal override bool OnEstablishControl(ISupportedDevice target)
        {
            // Interface-typed operands compare by reference, so the same object yields false with
            // no transition, while a different object for the same receiver counts as a switch.
            if (target == Context.SelectedDevice)
            {
                return false;
            }

            Log.Instance<InitializedManagerState>(this)
                .InfoFormat("Switching from receiver: {0} to receiver: {1}", Context.SelectedDevice, target);
            Context.ChangeTo<SwitchingDisconnectingState, ISupportedDevice>(target);
            return true;
        }
    }
}
