/*
 * Lists the correction services a position can be tagged with. None is the first member, so it is
 * also the default value of a field of this enum.
 */
namespace Brimeto.MGISSDK.Positions
{
    /// <summary>
    /// The correction service that produced a corrected position.
    /// </summary>
    public enum CorrectionEngine
    {
        None,
        SBAS,
        RTK2,
        Ssi,
        RTX_G1,
        RTX_G2,
        RTX_G2_75,
        RTX_G2_LdB,
        RTX_G2_SFS,
        RTXfill_G2,
        RTXfill_G2_Pro,
        RTXfill_G2_Pro_PPP,
        GpsRtxTm,
        GpsRtxTmAdjusted,
        GpsRtxTmDualFrequency,
        GpsRtxTmDualFrequencyAdjusted,
        GpsRtxFastTm,
        GpsRtxFastTmAdjusted,
        GpsRtxFastTmDualFrequency,
    }
}
