/*
 * Records which correction sources and options a receiver supports as eight flags; a new instance
 * reports none of them until each flag is set.
 */
namespace GNSSServerProxy.ActiveGNSS
{
	public class RTCCapabilities
	{
		public RTCCapabilities()
		{
			ExternalCapable = false;
			OmniSTARCapable = false;
			SBASCapable = false;
			SBASZoneCapable = false;
			RTKRadioCapable = false;
			RTKCapable = false;
			RTCAgeSettingCapable = false;
			RTXCapable = false;
		}

		public bool ExternalCapable { get; set; }
		public bool OmniSTARCapable { get; set; }
		public bool SBASCapable { get; set; }
		public bool SBASZoneCapable { get; set; }
		public bool RTKRadioCapable { get; set; }
		public bool RTKCapable { get; set; }
		public bool RTCAgeSettingCapable { get; set; }
		public bool RTXCapable { get; set; }
	}
}
