using System.Runtime.CompilerServices;

namespace Brimeto.BRANELOR.PuckApp.Common.RealtimeConfig
{
    /// <summary>
    /// One selectable correction source; ToString returns Name so list controls show it directly.
    /// </summary>
    public class CorrectionSource
    {
        public string Name { get; set; }
        public Core.Common.SettingsManager.CorrectionType Type { get; set; }
        public string Prompt { get; set; }
        public string Url { get; set; }
        public string Port { get; set; }
        public bool CanShowSecondary { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this source requires high accuracy to be allowed.
        /// High Accuracy being allowed is a permission for the receiver to use internet.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [requires high accuracy]; otherwise, <c>false</c>.
        /// </value>
        public bool RequiresHighAccuracyPermission { get; set; }

        /// <summary>
        /// Both plain internet and RTX internet count as internet sources; SBAS, satellite and none
        /// do not.
        /// </summary>
        public bool IsInternetSource => Type == Core.Common.SettingsManager.CorrectionType.Internet || Type == Core.Common.SettingsManager.CorrectionType.RTXInternet;

        public override string ToString()
        {
            return Name;
        }
    }
}
