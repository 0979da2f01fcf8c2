/*
 * Handler signature for ICompass.HeadingReceived, carrying the magnetic and true headings.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public delegate void HeadingReceivedEventHandler(float magneticHeading, float trueHeading);
}
