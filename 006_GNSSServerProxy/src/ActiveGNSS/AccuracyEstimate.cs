/*
 * Holds horizontal and vertical accuracy values, both zero until a caller sets them.
 */
namespace GNSSServerProxy.ActiveGNSS
{
    public class AccuracyEstimate
    {
        public AccuracyEstimate()
        {
            this.Horizontal = 0.0;
            this.Vertical = 0.0;
        }

        public double Horizontal { get; set; }

        public double Vertical { get; set; }
    }
}
