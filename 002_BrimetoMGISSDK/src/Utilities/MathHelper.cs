using System;

namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// Conversion factors between degrees and radians.
    /// </summary>
    public static class MathHelper
    {
        public const double DegreesToRadians = Math.PI / 180.0;
        public const double RadiansToDegrees = 180.0 / Math.PI;
    }
}
