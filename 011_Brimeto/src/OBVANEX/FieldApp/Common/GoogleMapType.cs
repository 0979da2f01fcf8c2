/*
 * Map types numbered 0 to 3. BaseMapProvider reuses the first three values.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public enum GoogleMapType
  {
    StreetMap,
    Satellite,
    Hybrid,
    Terrain
  }
}
