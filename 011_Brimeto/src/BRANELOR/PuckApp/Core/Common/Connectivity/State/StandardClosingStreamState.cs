/*
 * Closes the connection and its stream, then moves to DisconnectedManagerState, which clears the
 * selected device and reports the disconnect.
 */
namespace Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity.State
{
    internal class StandardClosingStreamState : ClosingStreamStateBase, IStateEnterable
    {
        public void Entered()
        {
            OnEntry();
        }

        protected override void OnStreamClosed()
        {
            Context.ChangeTo<DisconnectedManagerState>();
        }
    }
}
