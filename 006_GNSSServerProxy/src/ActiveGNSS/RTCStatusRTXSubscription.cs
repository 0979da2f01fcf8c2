/*
 * Describes an RTX subscription by type, start and end date and exemption. Its validity is derived
 * from the two dates rather than stored.
 */
using System;

namespace GNSSServerProxy.ActiveGNSS
{
    [Serializable]
    public class RTCStatusRTXSubscription
    {
        /// <summary>
        /// Sentinel date compared in IsValid; it is per instance and not settable.
        /// </summary>
        private DateTime _emptyDateTime = new DateTime(1899, 12, 30, 0, 0, 0);

        public RTCStatusRTXSubscription()
        {
            this.Type = RTXType.RTXType_None;
            this.StartDate = new DateTime();
            this.EndDate = new DateTime();
            this.Exemption = RTXExemptionType.RTXExemptionType_None;
        }

        public RTXType Type { get; set; }

        /// <summary>
        /// False only when both StartDate and EndDate equal the sentinel. If either date differs
        /// from it, the subscription reports valid.
        /// </summary>
        public bool IsValid
        {
            get { return (StartDate == _emptyDateTime) && (EndDate == _emptyDateTime) ? false : true; }
        }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public RTXExemptionType Exemption { get; set; }
    }
}
