/*
 * Lists the reasons a receiver connection can fail. Unknown is the zero value, so any
 * default-initialised reason reads as Unknown.
 */
namespace Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity
{
	public enum FailureReason
	{
		Unknown,
		StreamOpenFailed,
		UnexpectedReceiverDisconnect,
		GNSSFailedToConnect,
		ReceiverDisconnectedBeforeConnectionCompleted,
		UnsupportedReceiver,
		GNSSTimeout,
		SocketConnectionTimeOut,
		BluetoothAcquisitionFailed
	}
}
