/*
 * Plain settable record describing a receiver: identity strings, capability flags, protocol and
 * connected port type, port and channel counts, and accuracy level. Nothing here is checked or
 * derived. Strings start null, numbers zero and flags false until a caller sets them.
 */
namespace GNSSServerProxy.ActiveGNSS
{
	public class ReceiverCapabilities
	{
		public string ReceiverIdentification { get; set; }
		public string ReceiverManufacturer { get; set; }
		public string ReceiverChipset { get; set; }
		public string ReceiverSerialNumber { get; set; }
		public string ReceiverVersion { get; set; }
		public bool GNSSCapable { get; set; }
		public bool L2Capable { get; set; }
		public bool PowerLevelCapable { get; set; }
		public DeviceProtocolType DeviceProtocol { get; set; }
		public bool BluetoothCapable { get; set; }
		public ReceiverPortType ConnectedPort { get; set; }
		public int ExternalPorts { get; set; }
		public int L1Channels { get; set; }
		public int L2Channels { get; set; }
		public bool ExternalAntennaCapable { get; set; }
		public bool HasInternalAntenna { get; set; }
		public AccuracyLevel AccuracyLevel { get; set; }
	}
}
