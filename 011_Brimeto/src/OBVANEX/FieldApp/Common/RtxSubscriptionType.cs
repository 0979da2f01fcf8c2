/*
 * RTX subscription kinds. None is the default zero value.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public enum RtxSubscriptionType
  {
    None,
    Stinger,
    xFill,
    RAIN,
    Standard,
    Lite,
    LiteL1
  }
}
