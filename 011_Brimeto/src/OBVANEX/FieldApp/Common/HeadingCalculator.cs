using System;
using Brimeto.MGISSDK.Utilities;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    /// <summary>
    /// This class is used to compute the heading given East and North velocities.
    /// Heading is reported as an angle measured in radians, clock-wise from NORTH.
    /// Zero radians equals NORTH, Math.PI/2 radians equals EAST, Math.PI radians equals SOUTH. 
    /// </summary>
    /// <remarks>
    /// The heading will "lock" when the velocity is low or both East and North 
    /// cross zero in the opposite direction.  Once locked the heading is reported 
    /// as the last computed heading before "locking".
    /// </remarks>
    public class HeadingCalculator
    {
        #region DATA MEMBERS
        private bool _eastWasPositive;
        private bool _northWasPositive;
        #endregion

        #region PUBLIC PROPERTIES
        public double Heading { get; private set; }
        public bool IsHeadingLocked { get; private set; }
        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// Starts locked so no heading is reported until the first movement fast enough to compute
        /// one.
        /// </summary>
        public HeadingCalculator()
        {
            IsHeadingLocked = true;
        }
        #endregion

        #region PUBLIC METHODS
        /// <summary>
        /// Called when new position is available.
        /// </summary>
        /// <param name="eastVelocity">EastVelocity (m/s) of received position.</param>
        /// <param name="northVelocity">NorthVelocity (m/s) of received position.</param>
        public void Calculate(double eastVelocity, double northVelocity)
        {
            double velocity = Math.Sqrt(eastVelocity * eastVelocity + northVelocity * northVelocity);
            // Below 0.35 m/s the velocity direction is dominated by noise, so the previous heading
            // is kept.
            bool veryLowVelocity = (velocity < 0.35);

            bool eastPositive = (eastVelocity > 0);
            bool northPositive = (northVelocity > 0);

            // A flip of both components' signs at once means a reversal of about 180 degrees,
            // which is treated as noise and locks the heading. This is only checked once a heading
            // has been computed.
            bool positiveCross = !IsHeadingLocked && eastPositive != _eastWasPositive && northPositive != _northWasPositive;

            if (veryLowVelocity || positiveCross)
            {
                IsHeadingLocked = true;
            }
            else
            {
                IsHeadingLocked = false;

                // Atan2(east, north) measures clockwise from north; for example, east 1 and north
                // 0 gives PI/2, which is east.
                Heading = AngleUtilities.NormalizeAngle(Math.Atan2(eastVelocity, northVelocity));

                // The signs are stored only for accepted readings, so the reversal test compares
                // against the last unlocked direction.
                _eastWasPositive = eastPositive;
                _northWasPositive = northPositive;
            }
        }
        #endregion
    }
}
