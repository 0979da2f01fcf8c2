/*
 * Publishes realtime correction state as six pairs of a read-only property and an event. Each
 * event's delegate carries the type of its paired property. The pairs cover the configured sources
 * and the general, external, OmniSTAR, RTX and SBAS status.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public interface IRealtimeStatusProvider
  {
    event ConfiguredRealtimeSourcesEventHandler ConfiguredRealtimeSourcesChanged;
    event RealtimeStatusEventHandler RealtimeStatusReceived;
    event RealtimeStatusExternalEventHandler RealtimeStatusExternalReceived;
    event RealtimeStatusOmniStarEventHandler RealtimeStatusOmniStarReceived;
    event RealtimeStatusRtxEventHandler RealtimeStatusRtxReceived;
    event RealtimeStatusSbasEventHandler RealtimeStatusSbasReceived;
    ConfiguredRealtimeSources ConfiguredRealtimeSources { get; }
    RealtimeStatus RealtimeStatus { get; }
    RealtimeStatusExternal RealtimeStatusExternal { get; }
    RealtimeStatusOmniStar RealtimeStatusOmniStar { get; }
    RealtimeStatusRtx RealtimeStatusRtx { get; }
    RealtimeStatusSbas RealtimeStatusSbas { get; }
  }
}
