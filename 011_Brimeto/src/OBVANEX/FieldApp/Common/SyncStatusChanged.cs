/*
 * Handler signature that carries the updated SyncStatus.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public delegate void SyncStatusChangedEventHandler(SyncStatus syncStatus);
}
