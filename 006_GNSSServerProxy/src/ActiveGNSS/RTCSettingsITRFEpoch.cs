using System;

namespace GNSSServerProxy.ActiveGNSS
{
    # region RTCSettingsITRFEpoch

    /// <summary>
    /// Settings for the ITRFEpoch.
    /// </summary>
    public class RTCSettingsITRFEpoch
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

        #region enum TectonicPlateType

        public enum TectonicPlateType
        {
            Auto             = 0        /* Auto find the correct tectonic plate for the user    */
        }

        #endregion

        #region enum ApplyFlagType

        // DONT change values!
        // internal values are used also by firmware.
        [Flags()]
        public enum ApplyFlagType
        {
            None             = 0x0000,
            RTX              = 0x0001,
            All              = 0xffff,
        }

        #endregion

        public RTCSettingsITRFEpoch()
        {
            this.FrameFlag = 0;
            this.Epoch = 0;
            this.TectonicPlate = 0;
            this.ApplyFlag = 0;
        }

        public RTCSettingsITRFEpoch(long frameFlag, long epoch, long tectonicPlate, long applyFlag)
        {
            this.FrameFlag = frameFlag;
            this.Epoch = epoch;
            this.TectonicPlate = tectonicPlate;
            this.ApplyFlag = applyFlag;
        }

        public long FrameFlag { get; set; }

        public long Epoch { get; set; }

        public long TectonicPlate { get; set; }

        public long ApplyFlag { get; set; }

        public RTCSettingsITRFEpoch Clone()
        {
            return new RTCSettingsITRFEpoch(this.FrameFlag, this.Epoch, this.TectonicPlate, this.ApplyFlag);
        }

    }

    #endregion
}
