namespace GNSSServerProxy.ActiveGNSS
{
    # region RTCSettingsSBAS

    /// <summary>
    /// Settings for the SBAS.
    /// </summary>
    public class RTCSettingsSBAS
    {
        public RTCSettingsSBAS()
        {
            this.AllowTestMode = false;
        }

        private RTCSettingsSBAS(bool allowTestMode)
        {
            this.AllowTestMode = allowTestMode;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [allow test mode].
        /// </summary>
        public bool AllowTestMode { get; set; }

        public RTCSettingsSBAS Clone()
        {
            return new RTCSettingsSBAS(this.AllowTestMode);
        }
    }

    #endregion
}
