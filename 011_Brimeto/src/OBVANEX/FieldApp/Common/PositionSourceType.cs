/*
 * Position source kinds. Internal is the default zero value.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public enum PositionSourceType
  {
    Internal,
    BRANELOR,
    SSI
  }
}
