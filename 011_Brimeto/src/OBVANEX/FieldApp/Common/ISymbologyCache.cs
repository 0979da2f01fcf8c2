/*
 * Symbology cache whose only member clears image data.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public interface ISymbologyCache
  {
    void ClearImageData();
  }
}
