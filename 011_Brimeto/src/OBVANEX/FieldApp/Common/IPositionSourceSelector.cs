/*
 * Selects an internal, BRANELOR or SSI position source. The device-based selections take a
 * DeviceInfo, except the BlueBottle SSI variant.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public interface IPositionSourceSelector
  {
    void SelectInternalPositionSource();
    void SelectBranelorPositionSource(DeviceInfo deviceInfo);
    void SelectSsiPositionSource(DeviceInfo deviceInfo);
    void SelectSsiPositionSourceBlueBottle();
    bool IsUsingInternal { get; }
  }
}
