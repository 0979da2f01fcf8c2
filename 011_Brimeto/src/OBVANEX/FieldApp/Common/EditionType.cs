/*
 * Two application editions. Basic is the default zero value.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public enum EditionType
  {
    Basic,
    Advanced
  }
}
