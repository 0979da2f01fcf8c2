/*
 * Validation profile for RTX delivered by satellite: only the satellite type must be chosen, and
 * no internet sub-type applies.
 */
using Brimeto.BRANELOR.PuckApp.Core.Common;

namespace Brimeto.BRANELOR.PuckApp.UI.Common.RealtimeConfig
{
    public class RTXSatelliteConfigurationProfile : IConfigurationVaidationProfile
    {
        public bool IsUrlMandatory => false;
        public bool IsPortMandatory => false;
        /// <summary>
        /// The one mandatory field in this profile; all internet-related fields are optional.
        /// </summary>
        public bool IsSatelliteTypeMandatory => true;
        public bool IsNTRIPTableMandatory => false;
        public bool IsUsernameMandatory => false;
        public bool IsPasswordMandatory => false;

        public SettingsManager.CorrectionType PrimarySourceType => SettingsManager.CorrectionType.RTXSatellite;

        public SettingsManager.InternetSourceType InternetSourceType => SettingsManager.InternetSourceType.None;
    }
}
