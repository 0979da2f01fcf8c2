namespace Brimeto.MGISSDK.Positions
{
    /// <summary>
    /// Antenna, power and charging state reported by a receiver.
    /// </summary>
    public class HardwareState
    {
        public bool AntennaConnected { get; set; }
        public bool ExternalAntenna { get; set; }

        /// <summary>
        /// Gets or sets the battery level, 0 to 100; meaningful when SupportsPowerLevel.
        /// </summary>
        public double PowerPercent { get; set; }
        public bool SupportsPowerLevel { get; set; }
        public bool IsCharging { get; set; }
    }
}
