namespace Brimeto.MGISSDK.Data.Common
{
    /// <summary>
    /// How the receiver meets an internet correction server. Ntrip and RtcInternetServerNtrip are
    /// other names of NTRIPClient.
    /// </summary>
    public enum RtcInternetServerType
    {
        NTRIPClient,
        NTRIPServer,
        NTRIPBinaryClient,
        Ntrip = NTRIPClient,
        RtcInternetServerNtrip = NTRIPClient
    }
}
