using System.Collections.Generic;
using Brimeto.MGISSDK.Positions;

namespace Brimeto.MGISSDK.DataCapture
{
    /// <summary>
    /// One step in building a geometry: a single position (a collected or tapped point) or a run
    /// of positions (loaded coordinates, a track).
    /// </summary>
    public class Construction
    {
        internal Construction(bool isSinglePosition)
        {
            IsSinglePosition = isSinglePosition;
            Positions = new List<Wgs84Position>();
        }

        public bool IsSinglePosition { get; private set; }

        internal List<Wgs84Position> Positions { get; private set; }

        /// <summary>
        /// A copy with its own list of the same positions (a position is replaced, never changed,
        /// once added).
        /// </summary>
        internal Construction Copy()
        {
            var copy = (Construction)MemberwiseClone();
            copy.Positions = new List<Wgs84Position>(Positions);
            return copy;
        }
    }

    /// <summary>
    /// The positions logged while a track runs.
    /// </summary>
    public class TrackConstruction : Construction
    {
        internal TrackConstruction() : base(false)
        {
        }
    }
}
