/*
 * Holds the first and fallback correction sources, the age limit, and the external and internet
 * settings. The constructor fills both settings objects, so callers can set their fields at once.
 */
namespace Brimeto.MGISSDK.Data.Common
{
    /// <summary>
    /// The real-time correction sources of a field system configuration, first and fallback.
    /// </summary>
    public class RealtimeConfiguration
    {
        public RealtimeConfiguration()
        {
            RealtimeAgeLimit = RtcRealtimeAgeLimit.NoLimit;
            ExternalConfiguration = new ExternalConfiguration();
            ExternalInternetConfiguration = new ExternalInternetConfiguration();
        }

        /// <summary>
        /// Both choices start as None, the enum's first member.
        /// </summary>
        public RtcRealtimeSourceType SourceChoice1 { get; set; }
        public RtcRealtimeSourceType SourceChoice2 { get; set; }
        public RtcRealtimeAgeLimit RealtimeAgeLimit { get; set; }
        public ExternalConfiguration ExternalConfiguration { get; set; }
        public ExternalInternetConfiguration ExternalInternetConfiguration { get; set; }
    }
}
