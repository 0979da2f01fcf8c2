/*
 * Reports an external correction link: its source base, a status that starts Disconnected, an
 * optional message, and counters for bytes received and connected time, which start at zero.
 */
using System;

namespace GNSSServerProxy.ActiveGNSS
{
	public class RTCStatusExternal
	{
		public RTCStatusExternal()
		{
			SourceBase = RTCSourceBaseType.RTCSourceBaseType_Auto;
			SourceStatus = RTCExternalSourceStatusType.RTCExternalSourceStatusType_Disconnected;
			SourceStatusMsg = null;
			BytesReceived = 0;
			TimeConnected = 0;
		}

		public RTCSourceBaseType SourceBase { get; set; }
		public RTCExternalSourceStatusType SourceStatus { get; set; }
		public String SourceStatusMsg { get; set; }
		public int BytesReceived { get; set; }
		public int TimeConnected { get; set; }
	}
}
