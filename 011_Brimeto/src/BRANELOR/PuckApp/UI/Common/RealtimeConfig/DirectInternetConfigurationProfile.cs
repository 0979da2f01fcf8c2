/*
 * Validation profile for direct internet corrections: URL and port must be given, while NTRIP
 * table, satellite type and credentials are optional.
 */
using Brimeto.BRANELOR.PuckApp.Core.Common;

namespace Brimeto.BRANELOR.PuckApp.UI.Common.RealtimeConfig
{
    public class DirectInternetConfigurationProfile : IConfigurationVaidationProfile
    {
        public bool IsUrlMandatory => true;
        public bool IsPortMandatory => true;
        public bool IsSatelliteTypeMandatory => false;
        public bool IsNTRIPTableMandatory => false;
        public bool IsUsernameMandatory => false;
        public bool IsPasswordMandatory => false;

        public SettingsManager.CorrectionType PrimarySourceType => SettingsManager.CorrectionType.Internet;

        /// <summary>
        /// The Direct sub-type distinguishes it from the NTRIP profile, which shares the Internet
        /// primary type.
        /// </summary>
        public SettingsManager.InternetSourceType InternetSourceType => SettingsManager.InternetSourceType.Direct;
    }
}
