/*
 * Disconnect phase of switching from one device to another: it holds the replacement device while
 * the base disconnect runs, then passes it to SwitchingClosingStreamState once the GNSS engine
 * reports it has disconnected.
 */
using System;
using Brimeto.BRANELOR.GalneNix.CoralReef;
using Brimeto.BRANELOR.GalneNix.CoralReef.DeviceCatalog;
using Brimeto.BRANELOR.GalneNix.Oyster;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS;


namespace Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity.State
{
    internal class SwitchingDisconnectingState : DisconnectingStateBase, IStateEnterable<ISupportedDevice>
    {
        private ISupportedDevice _newDevice;

        public SwitchingDisconnectingState(Action<ISupportedDevice> raiseDisconnecting)
            : base(raiseDisconnecting)
        {
        }

        public void Entered(ISupportedDevice newTarget)
        {
            // Stored before OnEntry, so the target is already set if the disconnect callback fires
            // early.
            _newDevice = newTarget;
            OnEntry();
        }

        internal override void OnGNSSEngineDisconnected()
        {
            Context.ChangeTo<SwitchingClosingStreamState, ISupportedDevice>(_newDevice);
        }
    }
}
