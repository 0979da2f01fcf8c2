/*
 * Sync indicator colours. Transparent is the default zero value.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public enum SyncColorStates
  {
    Transparent,
    Blue,
    Green,
    Orange,
    Red
  }
}
