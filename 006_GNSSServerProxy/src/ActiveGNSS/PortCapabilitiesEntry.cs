/*
 * Describes one receiver port: its type, a name and three integer masks for capabilities and input
 * and output protocols, all starting at None, null or zero.
 */
namespace GNSSServerProxy.ActiveGNSS
{
	public class PortCapabilitiesEntry
	{
		public PortCapabilitiesEntry()
		{
			Port = ReceiverPortType.ReceiverPortType_None;
			PortName = null;
			Capabilities = 0;
			InputProtocols = 0;
			OutputProtocols = 0;
		}

		public ReceiverPortType Port { get; set; }
		public string PortName { get; set; }
		public int Capabilities { get; set; }
		public int InputProtocols { get; set; }
		public int OutputProtocols { get; set; }
	}
}
