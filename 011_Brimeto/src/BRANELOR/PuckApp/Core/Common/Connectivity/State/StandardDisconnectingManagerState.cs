/*
 * Disconnects the GNSS engine and, when the engine confirms, closes the stream through
 * StandardClosingStreamState. Unlike the resume variant, a connect-failed event here falls through
 * to the base handler's warning.
 */
namespace Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity.State
{
    using GalneNix.CoralReef.DeviceCatalog;

    internal class StandardDisconnectingManagerState : DisconnectingStateBase, IStateEnterable
    {
        public StandardDisconnectingManagerState(System.Action<ISupportedDevice> raiseDisconnecting)
            : base(raiseDisconnecting)
        {
        }

        public void Entered()
        {
            OnEntry();
        }

        internal override void OnGNSSEngineDisconnected()
        {
            Context.ChangeTo<StandardClosingStreamState>();
        }
    }
}
