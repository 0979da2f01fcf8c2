/*
 * Holds OmniSTAR correction settings: service type, frequency and data rate. Callers can only
 * create the defaults and then set properties, because the full constructor is private and serves
 * Clone.
 */
namespace GNSSServerProxy.ActiveGNSS
{
    # region RTCSettingsOmniSTAR

    /// <summary>
    /// Settings for the OmniSTAR.
    /// </summary>
    public class RTCSettingsOmniSTAR
    {
        public RTCSettingsOmniSTAR()
        {
            this.ServiceType = OmniSTARServiceType.OmniSTARServiceType_Auto;
            this.Frequency = 0.0;
            this.DataRate = -1;
        }

        private RTCSettingsOmniSTAR(OmniSTARServiceType serviceType, double frequency, int dataRate)
        {
            this.ServiceType = serviceType;
            this.Frequency = frequency;
            this.DataRate = dataRate;
        }

        public OmniSTARServiceType ServiceType { get; set; }

        public double Frequency { get; set; }

        public int DataRate { get; set; }

        /// <summary>
        /// All three values are value types, so the copy is fully independent. A property added
        /// later must also be passed through the private constructor; otherwise the clone gets the
        /// type's zero value, not the public default.
        /// </summary>
        public RTCSettingsOmniSTAR Clone()
        {
            return new RTCSettingsOmniSTAR(this.ServiceType, this.Frequency, this.DataRate);
        }

    }
    #endregion
}
