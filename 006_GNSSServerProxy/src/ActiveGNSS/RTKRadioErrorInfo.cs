namespace GNSSServerProxy.ActiveGNSS
{
    public class RTKRadioErrorInfo
    {
        /// <summary>
        /// Gets the error status.
        /// </summary>
        public RTKRadioErrorStatusType ErrorStatus { get; set; }

        /// <summary>
        /// Gets the additional info about the error status value.
        /// </summary>
        public RTKRadioAdditionalErrorInfoType AdditionalErrorInfo { get; set; }

        /// <summary>
        /// Gets wether the error is about try to initializing with bad config.
        /// </summary>
        public bool BadInit { get; set; }

        /// <summary>
        /// Gets the current init count.
        /// </summary>
        public int CurrentInitCount { get; set; }
    }
}
