/*
 * Matches SyncStates name for name, so the values 0 to 4 line up.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public enum SyncStatusValue
  {
    Idle,
    Active,
    Complete,
    ConnectionError,
    NonConnectionError
  }
}
