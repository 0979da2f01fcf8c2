/*
 * Sync states with the same five names and values as SyncStatusValue.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public enum SyncStates
  {
    Idle,
    Active,
    Complete,
    ConnectionError,
    NonConnectionError
  }
}
