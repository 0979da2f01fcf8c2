/*
 * Message classes for the server. The request, receiver and add-recogniser operations implement
 * IServerOperation; the three response classes don't, and only carry the operation type they
 * answer. Each parameterless constructor picks None, so a default instance carries no operation.
 */
using System;

namespace GNSSServerProxy
{
	#region RequestOperation
	namespace Operations
	{
		/// <summary>
		/// Asks the server for one kind of data or to end the connection; Type selects which.
		/// </summary>
		public class RequestOperation : IServerOperation
		{
			public enum RequestType
			{
				None,
				EndConnection,
				LoggingStatus,
				ReceiverSettings,
				RealtimeSettings,
				RTKRadioFrequencyList
			};

			public RequestOperation()
			{
				Type = RequestType.None;
			}

			public RequestOperation(RequestType type)
			{
				Type = type;
			}

			public RequestType Type { get; set; }
		}
	}
	#endregion

	#region ReceiverOperation
	namespace Operations
	{
		/// <summary>
		/// Commands the receiver to connect, disconnect or reset.
		/// </summary>
		public class ReceiverOperation : IServerOperation
		{
			public enum OperationType
			{
				None,
				Connect,
				Disconnect,
				Reset
			};

			public ReceiverOperation()
			{
				Operation = OperationType.None;
			}

			public ReceiverOperation(ReceiverOperation.OperationType operation)
			{
				Operation = operation;
			}

			public ReceiverOperation.OperationType Operation { get; set; }
		}
	}
	#endregion

	#region ReceiverOperationResponse
	namespace Operations
	{
		/// <summary>
		/// Uses the ReceiverOperation.OperationType enum, so a response can name the same value the
		/// request carried.
		/// </summary>
		public class ReceiverOperationResponse
		{
			public ReceiverOperationResponse()
			{
				OperationType = ReceiverOperation.OperationType.None;
			}

			public ReceiverOperationResponse(ReceiverOperation.OperationType operationType)
			{
				OperationType = operationType;
			}

			public ReceiverOperation.OperationType OperationType { get; set; }
		}
	}
	#endregion

	#region AddRecogniserOperation
	namespace Operations
	{
		/// <summary>
		/// Carries the device protocol to add; the default is DeviceProtocolType_None.
		/// </summary>
		public class AddRecogniserOperation : IServerOperation
		{
			public ActiveGNSS.DeviceProtocolType Protocol { get; set; }

			public AddRecogniserOperation()
			{
				Protocol = ActiveGNSS.DeviceProtocolType.DeviceProtocolType_None;
			}

			public AddRecogniserOperation(ActiveGNSS.DeviceProtocolType protocol)
			{
				Protocol = protocol;
			}
		}
	}
	#endregion

	#region DebugOperationResponse
	namespace Operations
	{
		/// <summary>
		/// Has its own enum with AddRecogniser among the debug kinds, rather than using a request
		/// type.
		/// </summary>
		public class DebugOperationResponse
		{
			public enum OperationType
			{
				None,
				DebugLevel,
				DebugFile,
				ReplayFile,
				AddRecogniser
			};

			public DebugOperationResponse()
			{
				Type = OperationType.None;
			}

			public DebugOperationResponse(OperationType type)
			{
				Type = type;
			}

			public OperationType Type { get; set; }
		}
	}
	#endregion

	#region LoggingOperationResponse
	namespace Operations
	{
		/// <summary>
		/// Names which logging step a response answers, from setting collector, antenna or PPA info
		/// to starting or stopping logging.
		/// </summary>
		public class LoggingOperationResponse
		{
			public enum OperationType
			{
				None,
				SetDataCollectorInfo,
				SetAntennaInfo,
				SetPPAInfo,
				StartLogging,
				StopLogging
			};

			public LoggingOperationResponse()
			{
				Type = OperationType.None;
			}

			public LoggingOperationResponse(OperationType type)
			{
				Type = type;
			}

			public OperationType Type { get; set; }
		}
	}
	#endregion
}
