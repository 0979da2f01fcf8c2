namespace Brimeto.MGISSDK.Data.Common
{
    /// <summary>
    /// Where real-time corrections come from. The twin names that callers use stand for the same
    /// value: external (internet) corrections, RTX over the internet, RTX over satellite (L-band),
    /// SBAS and OmniSTAR.
    /// </summary>
    public enum RtcRealtimeSourceType
    {
        None,
        ExternalCorrections,
        InternetNtrip,
        SerialPort,
        RTX,
        RTXL,
        SBAS,
        OmniSTAR,
        RtcRealtimeSourceSsi,
        Networked = ExternalCorrections,
        ExternalInternet = ExternalCorrections,
        RtcRealtimeSourceExternal = ExternalCorrections,
        Rtx = RTX,
        RtxInternet = RTX,
        RtcRealtimeSourceInternetRtx = RTX,
        RtxSatellite = RTXL,
        RtcRealtimeSourceSatelliteRtx = RTXL,
        Sbas = SBAS,
        OmniStar = OmniSTAR
    }
}
