/*
 * Shared context for the receiver workflow states. It holds the current connection, the selected
 * device, the GNSS engine adapter and a RunLater scheduler that takes a timeout and a time to
 * live. Both ChangeTo overloads only accept state types that derive from
 * ReceiverWorkflowManagerStateBase and declare a matching Entered method.
 */
using System;
using Brimeto.BRANELOR.GalneNix.CoralReef.Connections;
using Brimeto.BRANELOR.GalneNix.CoralReef.DeviceCatalog;
using Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity.State;

namespace Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity
{
	public interface IReceiverWorkflowManagerContext
	{
		IConnection Connection { get; set; }
		IGNSSEngineAdapter GnssEngine { get; }
		ISupportedDevice SelectedDevice { get; set; }
		void RunLater(Action method, string name, TimeSpan executionTimeout, TimeSpan timeToLive);
		void ChangeTo<TState>()
			where TState : ReceiverWorkflowManagerStateBase, IStateEnterable;
		void ChangeTo<TState, TParam>(TParam parameter)
			where TState : ReceiverWorkflowManagerStateBase, IStateEnterable<TParam>;
	}
}
