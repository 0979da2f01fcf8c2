/*
 * Network kinds returned by INetworkReporter. Bluetooth is the zero value.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public enum NetworkType
  {
    Bluetooth,
    Cellular,
    CellularRoaming,
    Ethernet,
    Wifi,
    None,
    Other,
    Unknown
  }
}
