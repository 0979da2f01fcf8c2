/*
 * Validation profile for NTRIP internet corrections: URL, port and an NTRIP table are required;
 * satellite type, username and password stay optional.
 */
using Brimeto.BRANELOR.PuckApp.Core.Common;

namespace Brimeto.BRANELOR.PuckApp.UI.Common.RealtimeConfig
{
    public class NTRIPInternetConfigurationProfile : IConfigurationVaidationProfile
    {
        public bool IsUrlMandatory => true;
        public bool IsPortMandatory => true;
        public bool IsSatelliteTypeMandatory => false;
        /// <summary>
        /// The only mandatory field that differs from the direct internet profile.
        /// </summary>
        public bool IsNTRIPTableMandatory => true;
        public bool IsUsernameMandatory => false;
        public bool IsPasswordMandatory => false;

        public SettingsManager.CorrectionType PrimarySourceType => SettingsManager.CorrectionType.Internet;

        public SettingsManager.InternetSourceType InternetSourceType => SettingsManager.InternetSourceType.NTRIP;
    }
}
