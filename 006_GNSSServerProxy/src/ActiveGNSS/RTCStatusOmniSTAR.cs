using System;

namespace GNSSServerProxy.ActiveGNSS
{
    public class RTCStatusOmniSTAR
    {
        /// <summary>
        /// Represents the OmniStar Channel Status.
        /// </summary>
        public OmniSTARChannelStatusType ChannelStatus { get; set; }

        /// <summary>
        /// Gets the Frequency that was found.
        /// </summary>
        public double Frequency { get; set; }

        /// <summary>
        /// Gets the Date rate of the data streamed from the decoder.
        /// </summary>
        public int DataRate { get; set; }

        /// <summary>
        /// Gets the Signal to Noise Ratio that was found.
        /// </summary>
        public double SNR { get; set; }

        /// <summary>
        /// Gets the Input Level that was found.
        /// </summary>
        public double InputLevel { get; set; }

        /// <summary>
        /// Gets the Time until OmniStar synchronises on its data stream.
        /// </summary>
        public double TimeOfSync { get; set; }

        /// <summary>
        /// Gets the User ID required to access the service.
        /// </summary>
        public int UserID { get; set; }

        /// <summary>
        /// Gets the User Access Level.
        /// </summary>
        /// <remarks>Both are Subscription based, the user access state should be checked.
        /// If the user is unable to access the service, data cannot be decoded and displayed.</remarks>
        public OmniSTARUserAccessType UserAccess { get; set; }

        /// <summary>
        /// Gets the Decoder State.
        /// </summary>
        public OmniSTARDecoderStateType DecoderState { get; set; }

        /// <summary>
        /// Gets the Quality Figure.
        /// </summary>
        public double QualityFigure { get; set; }

        /// <summary>
        /// Gets the Firmware Version.
        /// </summary>
        public double FirmwareVersion { get; set; }

        /// <summary>
        /// Represents the Activation Type of the OmniStar Receiver or Coordinates
        /// </summary>
        /// <remarks>- The receiver is works on a 30 day trial.
        /// - The Activation has been voided for some reason.
        /// - The end of the receiver's trial period indicates the exact timing.
        /// - To extend the deactivation Period see the inline.
        /// OmniStar Device Maintenance Commands(OMNISTAR_MAINTENANCE Command).
        /// - The receiver has been activated by receiver Coordinates.Their is no
        /// timing for this being voided (see Receiver Issues)</remarks>
        public OmniSTARActivationType ActivationType { get; set; }

        /// <summary>
        /// Represents the Deactivation Day.
        /// </summary>
        public int DeactivationDay { get; set; }

        /// <summary>
        /// Represents the Deactivation Month.
        /// </summary>
        public int DeactivationMonth { get; set; }

        /// <summary>
        /// Represents the Deactivation Year.
        /// </summary>
        public int DeactivationYear { get; set; }

        /// <summary>
        /// Gets the period of Time that has elapsed, so why the receiver was deactivated.
        /// </summary>
        public int ElapsedActivationTime { get; set; }
    }
}
