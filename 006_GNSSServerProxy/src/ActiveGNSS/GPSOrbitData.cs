using System;

namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Orbital elements holder.
    /// </summary>
    [Serializable]
    public class GPSOrbitData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GPSOrbitData" /> class.
        /// </summary>
        public GPSOrbitData()
        {
            this.e = 0.0;
            this.i_0 = 0.0;
            this.OmegaDOT = 0.0;
            this.sqrtA = 0.0;
            this.Omega_0 = 0.0;
            this.Omega = 0.0;
            this.M_0 = 0.0;
        }

        /// <summary>
        /// Gets or sets the orbital eccentricity.
        /// </summary>
        public double e { get; set; }

        /// <summary>
        /// Gets or sets the orbital inclination at reference time.
        /// </summary>
        public double i_0 { get; set; }

        /// <summary>
        /// Gets or sets the right ascension rate.
        /// </summary>
        public double OmegaDOT { get; set; }

        /// <summary>
        /// Gets or sets the square root of the semimajor axis.
        /// </summary>
        public double sqrtA { get; set; }

        /// <summary>
        /// Gets or sets the longitude of ascending node at reference time.
        /// </summary>
        public double Omega_0 { get; set; }

        /// <summary>
        /// Gets or sets the argument of perigee.
        /// </summary>
        public double Omega { get; set; }

        /// <summary>
        /// Gets or sets the mean angular momentum at reference time.
        /// </summary>
        public double M_0 { get; set; }
    }
}
