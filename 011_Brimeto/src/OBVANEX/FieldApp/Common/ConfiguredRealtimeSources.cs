/*
 * Handler signature for IRealtimeStatusProvider.ConfiguredRealtimeSourcesChanged. It passes the
 * whole ConfiguredRealtimeSources object.
 */
using Brimeto.BRANELOR.GalneNix.Oyster.Core;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.RTC;
using Brimeto.BRANELOR.PuckApp.Common.RealtimeConfig;
using Brimeto.BRANELOR.PuckApp.Core.Common;
using Brimeto.OBVANEX.FieldApp.Common.Utilities;

namespace Brimeto.OBVANEX.FieldApp.Common
{
  public delegate void ConfiguredRealtimeSourcesEventHandler(ConfiguredRealtimeSources realtimeSources);
}
