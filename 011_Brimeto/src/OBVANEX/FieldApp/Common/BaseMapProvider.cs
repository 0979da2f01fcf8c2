/*
 * Google, Esri and OpenStreetMap take GoogleMapType values 0, 1 and 2, and Offline is 255.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public enum BaseMapProvider
  {
    Google = GoogleMapType.StreetMap,
    Esri = GoogleMapType.Satellite,
    OpenStreetMap = GoogleMapType.Hybrid,

    Offline = 255
  }
}
