/*
 * Gives magnetic and true headings both as properties and through HeadingReceived, with start and
 * stop listening calls.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public interface ICompass
  {
    event HeadingReceivedEventHandler HeadingReceived;
    float MagneticHeading { get; }
    float TrueHeading { get; }
    void StartListening();
    void StopListening();
  }
}
