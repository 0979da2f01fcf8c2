using Brimeto.MGISSDK.Utilities;

namespace Brimeto.MGISSDK.Maps
{
    /// <summary>
    /// The units of a map's world coordinates: angles (longitude and latitude) in the given unit.
    /// </summary>
    public class WorldUnits
    {
        public WorldUnits(AngleUnits angleUnits)
        {
            AngleUnits = angleUnits;
        }

        public AngleUnits AngleUnits { get; private set; }
    }
}
