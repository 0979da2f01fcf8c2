/*
 * Two failure states that report a failure and then start teardown. FailedManagerState raises the
 * failure callback with the given reason and goes straight to StandardClosingStreamState, closing
 * the stream without calling the engine's Disconnect. FailedNotSupportedManagerState reports
 * UnsupportedReceiver and goes to StandardDisconnectingManagerState, so the engine is disconnected
 * before the stream is closed.
 */
namespace Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity.State
{
    using System;
    using GalneNix.CoralReef.DeviceCatalog;

    internal class FailedManagerState : ReceiverWorkflowManagerStateBase, IStateEnterable<FailureReason>
    {
        private readonly Action<ISupportedDevice, FailureReason> _raiseFailed;

        public FailedManagerState(Action<ISupportedDevice, FailureReason> raiseFailed)
        {
            _raiseFailed = raiseFailed;
        }

        public void Entered(FailureReason reason)
        {
            _raiseFailed(Context.SelectedDevice, reason);

            Context.ChangeTo<StandardClosingStreamState>();
        }
    }

    public class FailedNotSupportedManagerState : ReceiverWorkflowManagerStateBase, IStateEnterable
    {
        private readonly Action<ISupportedDevice, FailureReason> _raiseFailed;

        public FailedNotSupportedManagerState(Action<ISupportedDevice, FailureReason> raiseFailed)
        {
            _raiseFailed = raiseFailed;
        }

        public void Entered()
        {
            _raiseFailed(Context.SelectedDevice, FailureReason.UnsupportedReceiver);

            Context.ChangeTo<StandardDisconnectingManagerState>();
        }
    }
}
