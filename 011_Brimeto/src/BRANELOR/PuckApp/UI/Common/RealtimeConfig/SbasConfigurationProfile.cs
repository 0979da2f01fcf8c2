/*
 * Validation profile for SBAS corrections: no field is mandatory and no internet sub-type applies,
 * so only the SBAS primary type is set.
 */
using Brimeto.BRANELOR.PuckApp.Core.Common;

namespace Brimeto.BRANELOR.PuckApp.UI.Common.RealtimeConfig
{
    public class SbasConfigurationProfile : IConfigurationVaidationProfile
    {
        public bool IsUrlMandatory => false;
        public bool IsPortMandatory => false;
        public bool IsSatelliteTypeMandatory => false;
        public bool IsNTRIPTableMandatory => false;
        public bool IsUsernameMandatory => false;
        public bool IsPasswordMandatory => false;

        /// <summary>
        /// SBAS is not counted by CorrectionSource.IsInternetSource.
        /// </summary>
        public SettingsManager.CorrectionType PrimarySourceType => SettingsManager.CorrectionType.SBAS;

        public SettingsManager.InternetSourceType InternetSourceType => SettingsManager.InternetSourceType.None;
    }
}
