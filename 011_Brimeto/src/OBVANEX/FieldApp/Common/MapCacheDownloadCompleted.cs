/*
 * Handler signature that passes a MapCache from Brimeto.MGISSDK.Data.Field.
 */
using Brimeto.MGISSDK.Data.Field;

namespace Brimeto.OBVANEX.FieldApp.Common
{
  public delegate void MapCacheDownloadCompletedEventHandler(MapCache file);
}
