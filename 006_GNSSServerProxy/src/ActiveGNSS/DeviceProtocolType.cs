/*
 * Protocol identifiers as power-of-two bit flags, so several can be combined; None is 0.
 */
namespace GNSSServerProxy.ActiveGNSS
{
	public enum DeviceProtocolType
	{
		DeviceProtocolType_None,
		DeviceProtocolType_SiRF = 1,
		DeviceProtocolType_TSIP = 2,
		DeviceProtocolType_TSIPv2 = 4,
		DeviceProtocolType_DCOL = 8,
		DeviceProtocolType_UBX = 16,
		DeviceProtocolType_NMEA = 32
	}
}
