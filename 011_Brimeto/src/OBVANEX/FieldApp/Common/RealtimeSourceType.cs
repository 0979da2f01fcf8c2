/*
 * Correction source kinds. None is zero, and Unknown is last with value seven.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public enum RealtimeSourceType
  {
    None,
    Internet,
    SerialPort,
    OmniStar,
    RtxInternet,
    RtxSatellite,
    Sbas,
    Unknown
  }
}
