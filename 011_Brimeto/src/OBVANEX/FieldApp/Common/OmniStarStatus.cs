/*
 * OmniSTAR states. None is zero and is distinct from Off, which is one.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public enum OmniStarStatus
  {
    None,
    Off,
    Searching,
    Acquired
  }
}
