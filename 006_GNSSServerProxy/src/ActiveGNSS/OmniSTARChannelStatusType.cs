namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Type representing OmniSTAR channel status type enum
    /// </summary>
    public enum OmniSTARChannelStatusType
    {
        /// <summary>
        /// Implicit values 0 to 5; Idle is the default, and reordering changes what each number
        /// means.
        /// </summary>
        OmniSTARChannelStatusType_Idle,
        OmniSTARChannelStatusType_WBFFTBeingPerformed,
        OmniSTARChannelStatusType_Searching,
        OmniSTARChannelStatusType_AcquiredSignal,
        OmniSTARChannelStatusType_LockedOnSignal,
        OmniSTARChannelStatusType_ChannelDisabled
    }
}
