namespace Brimeto.MGISSDK.Positions
{
    /// <summary>
    /// Satellites and dilution of precision of the current solution.
    /// </summary>
    public class SolutionState
    {
        public SolutionState()
        {
            HDOP = double.NaN;
            PDOP = double.NaN;
        }

        public int SatelliteCount { get; set; }
        public double HDOP { get; set; }
        public double PDOP { get; set; }
    }
}
