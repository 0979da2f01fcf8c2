/*
 * Read-only Bluetooth device identifier and device name strings.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public interface IBluetoothIdentification
  {
    string DeviceID { get; }
    string DeviceName { get; }
  }
}
