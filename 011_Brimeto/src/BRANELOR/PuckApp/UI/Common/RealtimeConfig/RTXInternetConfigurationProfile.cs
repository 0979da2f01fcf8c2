/*
 * Validation profile for RTX over internet: no field is mandatory, and the profile is identified
 * by the RTXInternet correction type.
 */
using Brimeto.BRANELOR.PuckApp.Core.Common;

namespace Brimeto.BRANELOR.PuckApp.UI.Common.RealtimeConfig
{
    public class RTXInternetConfigurationProfile : IConfigurationVaidationProfile
    {
        public bool IsUrlMandatory => false;
        public bool IsPortMandatory => false;
        public bool IsSatelliteTypeMandatory => false;
        public bool IsNTRIPTableMandatory => false;
        public bool IsUsernameMandatory => false;
        public bool IsPasswordMandatory => false;

        public SettingsManager.CorrectionType PrimarySourceType => SettingsManager.CorrectionType.RTXInternet;

        /// <summary>
        /// No internet sub-type applies, yet CorrectionSource.IsInternetSource still counts
        /// RTXInternet as an internet source.
        /// </summary>
        public SettingsManager.InternetSourceType InternetSourceType => SettingsManager.InternetSourceType.None;
    }
}
