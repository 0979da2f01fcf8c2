using System;
using System.Collections.Generic;

using Brimeto.MGISSDK.Geometries;
using Brimeto.MGISSDK.Positions;
using Brimeto.OBVANEX.Resources;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    /// <summary>
    /// Writes a correction-status string into each element for every incoming GNSS position, using
    /// a list ranked from Digitized up to RTX carrier corrected. The constructor sets
    /// DigitizedValue to Digitized. After a digitized position has been flagged, GNSS positions are
    /// ignored. For non-point geometries an element only moves to a lower rank, so it keeps the
    /// weakest status seen; points always take the latest status.
    /// </summary>
    public class GnssCorrectionStatusAutoFieldHandler : GnssCorrectionAutoFieldHandler
    {
        #region Private Members

        /// <summary>
        /// List order is the ranking, with lower indexes meaning less precise corrections;
        /// OnGnssPosition compares indexes, so reordering changes which status is kept.
        /// </summary>
        private readonly List<string> _gnssCorrectionStatus = new List<string>
        {
            TerraFlexStrings.Digitized,
            TerraFlexStrings.Autonomous,
            TerraFlexStrings.CodeCorrected,
            TerraFlexStrings.RtxCodeCorrected,
            TerraFlexStrings.CarrierCorrected,
            TerraFlexStrings.RtxCarrierCorrected
        };

        #endregion


        public GnssCorrectionStatusAutoFieldHandler()
        {
            DigitizedValue = TerraFlexStrings.Digitized;
        }

        #region Public Type Methods

        public override void OnGnssPosition(GnssPosition gnssPosition)
        {
            // Once a digitized position has arrived, the field keeps its digitized value and GNSS
            // updates are skipped.
            if (DigitizedPositionReceived)
            {
                return;
            }

            // A GNSS position is never Digitized (index 0): a position without a correction
            // type is autonomous.
            int index = 0;

            // Type flags matched by no case leave index at 0, the Digitized entry.
            switch (gnssPosition.CorrectionStatus.TypeFlag)
            {
                case CorrectionStatus.Type.None:
                case CorrectionStatus.Type.Autonomous:
                    index = _gnssCorrectionStatus.IndexOf(TerraFlexStrings.Autonomous);
                    break;

                case CorrectionStatus.Type.PseudorangeRealtime:
                case CorrectionStatus.Type.PseudorangePostprocessed:
                case CorrectionStatus.Type.SingleBandCode:
                case CorrectionStatus.Type.DualBandCode:
                case CorrectionStatus.Type._1m:
                    index = IsRTX(gnssPosition)
                                ? _gnssCorrectionStatus.IndexOf(TerraFlexStrings.RtxCodeCorrected)
                                : _gnssCorrectionStatus.IndexOf(TerraFlexStrings.CodeCorrected);
                    break;

                case CorrectionStatus.Type.CarrierPhaseRealtime:
                case CorrectionStatus.Type.CarrierPhasePostprocessed:
                case CorrectionStatus.Type.CarrierPhaseRealtimeFixedWl:
                case CorrectionStatus.Type.CarrierPhasePostprocessedFixedWl:
                case CorrectionStatus.Type.SingleBand:
                case CorrectionStatus.Type.SingleBandFixed:
                case CorrectionStatus.Type.DualBand:
                case CorrectionStatus.Type.DualBandFixed:
                case CorrectionStatus.Type.Rtk:
                case CorrectionStatus.Type._30cm:
                    index = IsRTX(gnssPosition)
                              ? _gnssCorrectionStatus.IndexOf(TerraFlexStrings.RtxCarrierCorrected)
                              : _gnssCorrectionStatus.IndexOf(TerraFlexStrings.CarrierCorrected);
                    break;
            }

            foreach (var element in this.Elements)
            {
                // Example: an element holding CarrierCorrected (index 4) receives a code-corrected
                // fix (index 2); since 2 < 4 it becomes CodeCorrected, and a later carrier fix (4)
                // does not replace it. A stored string not in the list gives IndexOf -1 and is
                // only replaced on a point.
                if (string.IsNullOrEmpty(element.StringValue)
                    || index < _gnssCorrectionStatus.IndexOf(element.StringValue)
                    || GeometryType == GeometryType.Point)
                {
                    element.StringValue = _gnssCorrectionStatus[index];
                }
            }
        }

        #endregion
    }
}
