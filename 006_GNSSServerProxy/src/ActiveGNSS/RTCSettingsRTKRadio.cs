/*
 * Holds the RTK radio correction settings: flag, mode, application, INS mode, antenna type,
 * station id, enable switch, channel and base mode. The public constructor supplies a
 * rover-oriented default set, and Clone copies every value through a private constructor.
 */
using System;

namespace GNSSServerProxy.ActiveGNSS
{
    # region RTCSettingsRTKRadio

    public class RTCSettingsRTKRadio
    {
        public RTCSettingsRTKRadio()
        {
            RTKFlags = RTKRadioFlagType.RTKRadioFlagType_DontRestartRoverRTK;
            RTKMode = RTKRadioModeType.RTKRadioModeType_Roving;
            RTKApplication = RTKRadioApplicationType.RTKRadioApplicationType_RTK1;
            INSMode = RTKRadioINSModeType.RTKRadioINSModeType_RTK;
            AntennaType = 97;                   // 97 is Min5Ant_n type, check RTCM document for more info.
            StationID = 255;
            EnableRTKRadio = true;
            RTKRadioChannelID = 0;
            // The base mode default is set here like the other fields, so a clone carries it even
            // though, per its own remarks, devices do not receive it.
            RTKRadioBaseMode = RTKRadioBaseModeType.RTKRadioBaseModeType_TT450s_9600;
        }

        /// <summary>
        /// Used only by Clone. It does not chain to the public constructor, so any parameter left
        /// out here starts at the type's zero value (0, false or the first enum value), not at the
        /// defaults above.
        /// </summary>
        private RTCSettingsRTKRadio(RTKRadioFlagType rtkFlags, RTKRadioModeType rtkMode, RTKRadioApplicationType rtkApplication, RTKRadioINSModeType insMode,
            int antennaType, int stationID, bool enableRTKRadio, int rtkRadioChannelID, RTKRadioBaseModeType rtkRadioBaseMode)
        {
            this.RTKFlags = rtkFlags;
            this.RTKMode = rtkMode;
            this.RTKApplication = rtkApplication;
            this.INSMode = insMode;
            this.AntennaType = antennaType;
            this.StationID = stationID;
            this.EnableRTKRadio = enableRTKRadio;
            this.RTKRadioChannelID = rtkRadioChannelID;
            this.RTKRadioBaseMode = rtkRadioBaseMode;
        }

        public RTKRadioFlagType RTKFlags { get; set; }

        public RTKRadioModeType RTKMode { get; set; }

        public RTKRadioApplicationType RTKApplication { get; set; }

        public RTKRadioINSModeType INSMode { get; set; }

        public int AntennaType { get; set; }

        public int StationID { get; set; }

        public bool EnableRTKRadio { get; set; }

        // Range: 0 to 255
        // 0 means automatic search
        // 1 - 255 manual channel
        public int RTKRadioChannelID { get; set; }

        /// <summary>
        /// From 1.7.14616.16350 one more parameter added.
        /// System team needs some value. Since it is not needed
        /// it is not added to devices. Only for internal usage, server side.
        /// </summary>
        public RTKRadioBaseModeType RTKRadioBaseMode { get; set; }

        /// <summary>
        /// Copies all nine values into a new instance. Every field is an enum, int or bool, so
        /// later changes to either object leave the other untouched. When a property is added, both
        /// this call and the private constructor must be extended together, or clones silently lose
        /// that setting.
        /// </summary>
        public RTCSettingsRTKRadio Clone()
        {
            return new RTCSettingsRTKRadio(this.RTKFlags, this.RTKMode, this.RTKApplication, this.INSMode,
                this.AntennaType, this.StationID, this.EnableRTKRadio, this.RTKRadioChannelID, this.RTKRadioBaseMode);
        }
    }

    #endregion
}
