/*
 * Exposes a hardware version string through one read-only property.
 */
namespace Brimeto.BRANELOR.PuckApp.Core.Common.Devices
{
	public interface IHardwareInfo
	{
		string getHardwareVersion
		{ get; }
	}
}
