/*
 * Map interaction modes. View is zero, and three capture modes follow it.
 */
namespace Brimeto.OBVANEX.FieldApp.Maps
{
  public enum MapMode
  {
    View,
    PointCapture,
    LineCapture,
    PolygonCapture
  }
}
