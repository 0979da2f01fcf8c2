/*
 * Stores the modem ID and phone number for dial-up corrections, both starting as empty strings
 * rather than null; Clone passes both to a new instance.
 */
using System;

namespace GNSSServerProxy.ActiveGNSS
{
	public class RTCSettingsDirectDial
	{
		public RTCSettingsDirectDial()
		{
			ModemID = "";
			PhoneNumber = "";
		}

		private RTCSettingsDirectDial(String modemID, String phoneNumber)
		{
			ModemID = modemID;
			PhoneNumber = phoneNumber;
		}

		public String ModemID { get; set; }
		public String PhoneNumber { get; set; }

		public RTCSettingsDirectDial Clone()
		{
			return new RTCSettingsDirectDial(ModemID, PhoneNumber);
		}
	}
}
