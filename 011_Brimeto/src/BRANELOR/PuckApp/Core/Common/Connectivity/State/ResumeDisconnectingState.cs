/*
 * Disconnects the GNSS engine and, once the engine reports it is disconnected, moves to
 * ResumeClosingStreamState so the same device is reconnected afterwards.
 */
namespace Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity.State
{
    using GalneNix.CoralReef.DeviceCatalog;

    internal class ResumeDisconnectingState : DisconnectingStateBase, IStateEnterable
    {
        public ResumeDisconnectingState(System.Action<ISupportedDevice> raiseResumeDisconnecting)
            : base(raiseResumeDisconnecting)
        {
        }

        public void Entered()
        {
            OnEntry();
        }

        internal override void OnGNSSEngineDisconnected()
        {
            Context.ChangeTo<ResumeClosingStreamState>();
        }

        /// <summary>
        /// Overridden with an empty body so a connect failure in this state is ignored without the
        /// base warning.
        /// </summary>
        internal override void OnGNSSEngineConnectFailed()
        {
        }
    }
}
