namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// A record of the local time of the device.
    /// </summary>
    /// <remarks>This is the local time of the device (Not the system time
    /// on the computer!). <para/>
    /// TimeOfWeek is in the range 0 -> 604,800.0 seconds=7 days)<para/>
    /// UTC_Offset is in whole seconds and determined via UTC time will include leapseconds.</remarks>
    public class DeviceTime
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceTime" /> class.
        /// </summary>
        public DeviceTime()
        {
            TimeOfWeek = 0.0;
            UTCOffset = 0;
        }

        /// <summary>
        /// Gets or sets the Time of Week.
        /// </summary>
        public double TimeOfWeek { get; set; }

        /// <summary>
        /// Gets or sets the UTC Offset.
        /// </summary>
        public int UTCOffset { get; set; }
    }
}
