/*
 * Handler signature that carries the SyncResult of a finished sync.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public delegate void SyncCompletedEventHandler(SyncResult syncResult);
}
