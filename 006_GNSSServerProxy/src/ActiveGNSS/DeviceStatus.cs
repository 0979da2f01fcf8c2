namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Global enumeration list defining device status types - GNSS Driver => comms
    /// </summary>
    public enum DeviceStatus
    {
        /// <summary>
        /// Implicit values from 0, so Disconnected is the default; inserting a member shifts later
        /// states.
        /// </summary>
        DeviceStatus_Disconnected,
        DeviceStatus_Connecting,
        DeviceStatus_Connected,
        DeviceStatus_WaitingForDeviceTime,
        DeviceStatus_WaitingForSatellites,
        DeviceStatus_CalculatingPositions,
        DeviceStatus_Resetting
    }
}
