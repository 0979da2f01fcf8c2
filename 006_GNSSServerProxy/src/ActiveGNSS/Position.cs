/*
 * Holds one position fix as latitude, longitude and altitude, plus a validity flag; a new instance
 * starts invalid with every coordinate at zero.
 */
using System;

namespace GNSSServerProxy.ActiveGNSS
{
    [Serializable]
    public class Position
    {
        public Position()
        {
            this.IsValid = false;
            this.Latitude = 0.0;
            this.Longitude = 0.0;
            this.Altitude = 0.0;
        }

        public bool IsValid { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double Altitude { get; set; }
    }
}
