/*
 * Closes the stream like the standard closing state, but then reconnects to the still-selected
 * device through ConnectingManagerState instead of going idle.
 */
namespace Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity.State
{
    internal class ResumeClosingStreamState : ClosingStreamStateBase, IStateEnterable
    {
        public void Entered()
        {
            OnEntry();
        }

        protected override void OnStreamClosed()
        {
            Context.ChangeTo<ConnectingManagerState>();
        }
    }
}
