/*
 * Handler signature that carries the map cache sync result.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public delegate void MapCacheSyncCompletedEventHandler(MapCacheSyncResult downloadResult);
}
