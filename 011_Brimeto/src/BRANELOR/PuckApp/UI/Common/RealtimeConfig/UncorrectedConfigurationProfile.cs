/*
 * Validation profile for running without corrections: no field is mandatory, and both the primary
 * correction type and the internet sub-type are None.
 */
using Brimeto.BRANELOR.PuckApp.Core.Common;

namespace Brimeto.BRANELOR.PuckApp.UI.Common.RealtimeConfig
{
    public class UncorrectedConfigurationProfile : IConfigurationVaidationProfile
    {
        public bool IsUrlMandatory => false;

        public bool IsPortMandatory => false;

        public bool IsSatelliteTypeMandatory => false;

        public bool IsNTRIPTableMandatory => false;

        public bool IsUsernameMandatory => false;

        public bool IsPasswordMandatory => false;

        /// <summary>
        /// None here means no correction source at all, unlike the other profiles, where None only
        /// marks the sub-type.
        /// </summary>
        public SettingsManager.CorrectionType PrimarySourceType => SettingsManager.CorrectionType.None;

        public SettingsManager.InternetSourceType InternetSourceType => SettingsManager.InternetSourceType.None;
    }
}
