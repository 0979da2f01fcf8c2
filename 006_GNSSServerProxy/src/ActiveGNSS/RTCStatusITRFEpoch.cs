using System;

namespace GNSSServerProxy.ActiveGNSS
{
    # region RTCStatusITRFEpoch

    /// <summary>
    /// Frame of Reference to use.
    /// </summary>
    public class RTCStatusITRFEpoch
    {
        #region enum FrameFlagType

        // DONT change values!
        // internal values are used also by firmware.
        [Flags()]
        public enum FrameFlagType
        {
            LocalSite        = 0x0000,   /* Use the user defined local site plate motion model   */
            ITRFCurrentEpoch = 0x0001,   /* Use the ITRF tectonic plate defined motion model     */
            ITRFFixedEpoch   = 0x0002,   /* Use the ITRF tectonic plate defined motion model     */
            Unknown          = 0x0004,   /* Use the ITRF tectonic plate defined motion model     */
        }

        #endregion

        public RTCStatusITRFEpoch()
        {
            this.FrameFlag = 0;
            this.Epoch = 0;
            this.TectonicPlate = 0;
            this.VelocityX = 0.0;
            this.VelocityY = 0.0;
            this.VelocityZ = 0.0;
        }

        public long FrameFlag { get; set; }

        public long Epoch { get; set; }

        public long TectonicPlate { get; set; }

        public double VelocityX { get; set; }

        public double VelocityY { get; set; }

        public double VelocityZ { get; set; }

    }

    #endregion
}
