/*
 * Receiver workflow status values. Disconnected is zero and therefore the default.
 */
namespace Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity
{
	public enum WorkflowStatus
	{
		Disconnected,
		Connecting,
		Initializing,
		Initialized,
		Disconnecting,
		Failed
	}
}
