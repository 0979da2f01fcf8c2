namespace Brimeto.MGISSDK.Data.Common
{
    /// <summary>
    /// The oldest corrections the receiver still uses.
    /// </summary>
    public enum RtcRealtimeAgeLimit
    {
        FiveSeconds,
        TenSeconds,
        FifteenSeconds,
        TwentySeconds,
        TwentyFiveSeconds,
        NoLimit
    }
}
