using System;
using System.Collections.Generic;

using Brimeto.MGISSDK.Geometries;
using Brimeto.MGISSDK.Positions;
using Brimeto.OBVANEX.Resources;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    /// <summary>
    /// Writes the realtime correction source into each element for every GNSS position, ranked
    /// None, SBAS, Internet, Serial, RTX. Realtime positions read the source from the
    /// application-wide position source's realtime status. Postprocessed or other positions leave
    /// the value at None. As with correction status, digitized input stops updates, non-point
    /// geometries keep the lowest-ranked source seen, and points take the latest.
    /// </summary>
    public class RealtimeCorrectionSourceAutoFieldHandler : GnssCorrectionAutoFieldHandler
    {
        #region Private Members

        /// <summary>
        /// List order is the ranking compared in OnGnssPosition; index 0 (None) is also the
        /// fallback whenever no source can be determined.
        /// </summary>
        private readonly List<string> _realtimeCorrectionSource = new List<string>
        {
            TerraFlexStrings.None,
            TerraFlexStrings.Sbas,
            TerraFlexStrings.Internet,
            TerraFlexStrings.Serial,
            TerraFlexStrings.Rtx
        };

        #endregion


        public RealtimeCorrectionSourceAutoFieldHandler()
        {
            DigitizedValue = TerraFlexStrings.None;
        }

        #region Public Type Methods

        public override void OnGnssPosition(GnssPosition gnssPosition)
        {
            // After a digitized position the field stays at its digitized value, None.
            if (DigitizedPositionReceived)
            {
                return;
            }

            int index = 0;

            switch (gnssPosition.CorrectionStatus.TimeFlag)
            {
                case CorrectionStatus.Time.Realtime:
                    // If the position source is not an IRealtimeStatusProvider or has no status
                    // yet, index stays 0 and None is written; unlisted source types also give
                    // None.
                    var realtimeStatusProvider = ApplicationController.Instance.PositionSource as IRealtimeStatusProvider;
                    if (realtimeStatusProvider != null && realtimeStatusProvider.RealtimeStatus != null)
                    {
                        switch (realtimeStatusProvider.RealtimeStatus.Source)
                        {
                            case RealtimeSourceType.Sbas:
                                index = _realtimeCorrectionSource.IndexOf(TerraFlexStrings.Sbas);
                                break;

                            case RealtimeSourceType.Internet:
                                index = _realtimeCorrectionSource.IndexOf(TerraFlexStrings.Internet);
                                break;

                            case RealtimeSourceType.SerialPort:
                                index = _realtimeCorrectionSource.IndexOf(TerraFlexStrings.Serial);
                                break;

                            case RealtimeSourceType.RtxInternet:
                            // Both RTX delivery paths map to the single Rtx entry.
                            case RealtimeSourceType.RtxSatellite:
                                index = _realtimeCorrectionSource.IndexOf(TerraFlexStrings.Rtx);
                                break;
                        }
                    }
                    break;

                // Postprocessed positions have no realtime link, so index stays at None.
                case CorrectionStatus.Time.Postprocessed:
                    break;
            }

            foreach (var element in this.Elements)
            {
                // Example: an element holding Rtx (index 4) receives an Internet-corrected fix
                // (index 2); 2 < 4 so it becomes Internet, and a later RTX fix does not raise it
                // again. A None result (0) overrides any ranked value.
                if (string.IsNullOrEmpty(element.StringValue)
                    || index < _realtimeCorrectionSource.IndexOf(element.StringValue)
                    || GeometryType == GeometryType.Point)
                {
                    element.StringValue = _realtimeCorrectionSource[index];
                }
            }
        }

        #endregion
    }
}
