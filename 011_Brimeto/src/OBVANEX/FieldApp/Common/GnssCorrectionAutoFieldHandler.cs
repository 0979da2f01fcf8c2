/*
 * Shared base for correction-based auto-field handlers, adding a check on a position's correction
 * engine so subclasses can choose RTX-specific values.
 */
#region Using Directives

using Brimeto.MGISSDK.Positions;
using Brimeto.OBVANEX.Resources;
using Brimeto.MGISSDK.Geometries;

#endregion

namespace Brimeto.OBVANEX.FieldApp.Common
{
    /// <summary>
    /// Base class for fields (e.g. GNSS Correction Status, Realtime Correction Source) that depend on the GNSS Correction 
    /// algorithm and realtime status.
    /// </summary>
    public class GnssCorrectionAutoFieldHandler : GnssAutoFieldHandler
    {
        #region Protected methods

        /// <summary>
        /// Returns true only for the seven GpsRtx engine values listed below; every other engine
        /// value, adjusted or not, falls to the default and returns false.
        /// </summary>
        protected bool IsRTX(GnssPosition position)
        {
            bool isRTX;
            switch (position.CorrectionEngine)
            {
                case CorrectionEngine.GpsRtxTm:
                case CorrectionEngine.GpsRtxTmAdjusted:
                case CorrectionEngine.GpsRtxTmDualFrequency:
                case CorrectionEngine.GpsRtxTmDualFrequencyAdjusted:
                case CorrectionEngine.GpsRtxFastTm:
                case CorrectionEngine.GpsRtxFastTmAdjusted:
                case CorrectionEngine.GpsRtxFastTmDualFrequency:
                    isRTX = true;
                    break;

                default:
                    isRTX = false;
                    break;
            }
            return isRTX;
        }

        #endregion
    }
}
