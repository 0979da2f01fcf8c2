using System.Drawing;
using Brimeto.MGISSDK.Geometries;
using Brimeto.MGISSDK.Positions;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    /// <summary>
    /// Distance, bearing and turn for the current target. A new instance means "nothing to show":
    /// NaN figures and IsValid false.
    /// </summary>
    public class NavigationInfo
    {
        public double Distance { get; set; }

        /// <summary>
        /// Angle from true north in radians, in the range [0, 2*pi)
        /// </summary>
        public double Bearing { get; set; }

        /// <summary>
        /// Angle from current heading in radians, in the range [0, 2*pi)
        /// </summary>
        public double Turn { get; set; }
        public Color? Color { get; set; }
        public bool IsHeadingLocked { get; set; }
        public bool IsValid { get; set; }

        public NavigationInfo()
        {
            // NaN is the marker the controller tests to tell whether info has been cleared.
            Distance = double.NaN;
            Bearing = double.NaN;
            Turn = double.NaN;
            Color = null;
            IsHeadingLocked = false;
            IsValid = false;
        }

        /// <summary>
        /// A copy, so a changed IsValid does not alter the instance listeners already hold.
        /// </summary>
        public NavigationInfo(NavigationInfo other)
        {
            Distance = other.Distance;
            Bearing = other.Bearing;
            Turn = other.Turn;
            Color = other.Color;
            IsHeadingLocked = other.IsHeadingLocked;
            IsValid = other.IsValid;
        }
    }
}
