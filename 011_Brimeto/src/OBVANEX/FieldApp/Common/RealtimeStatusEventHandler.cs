/*
 * Five handler signatures, one for each realtime status object. IRealtimeStatusProvider declares
 * one event of each type beside a property of the carried type.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public delegate void RealtimeStatusEventHandler(RealtimeStatus realtimeStatus);
  public delegate void RealtimeStatusExternalEventHandler(RealtimeStatusExternal realtimeStatusExternal);
  public delegate void RealtimeStatusOmniStarEventHandler(RealtimeStatusOmniStar realtimeStatusOmniStar);
  public delegate void RealtimeStatusRtxEventHandler(RealtimeStatusRtx realtimeStatusRtx);
  public delegate void RealtimeStatusSbasEventHandler(RealtimeStatusSbas realtimeStatusSbas);
}
