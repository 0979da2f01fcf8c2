/*
 * Handler signature that carries the new map cache sync status.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public delegate void MapCacheSyncStatusChangedEventHandler(MapCacheSyncStatus downloadStatus);
}
