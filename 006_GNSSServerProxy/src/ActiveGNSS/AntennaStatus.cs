namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Global enumeration list defining antenna status types  - GNSS Driver => comms
    /// Uses 'int' to ensure alignment across 32 and 64 bit architectures 
    /// </summary>
    public enum AntennaStatus
    {
        /// <summary>
        /// Connected is 0, so an unset value reads as connected.
        /// </summary>
        AntennaStatus_Connected, 
        AntennaStatus_Disconnected                       
    }
}
