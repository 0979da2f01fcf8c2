/*
 * Accepts discovered devices, and callers can set IsDiscovering.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public interface IBluetoothDeviceDiscovery
  {
    void AddDevice(DeviceInfo deviceReceiver);
    bool IsDiscovering { get; set; }
  }
}
