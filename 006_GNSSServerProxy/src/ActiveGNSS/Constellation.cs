using System;

namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Constellation contains three pieces of information:
    /// <para></para>
    /// (1) Number of satellites used in solution.
    /// <para></para>
    /// (2) Filled in DOP data.
    /// <para></para>
    /// (3) An array of structures containing satellite info good for all constellations.
    /// </summary>
    [Serializable]
    public class Constellation
    {
        public Constellation()
        {
            this.SatellitesUsed = 0;
            this.DOPInfo = new DOPInfo();
            this.SatelliteDetails = new SVDetailCollection();
        }

        public int SatellitesUsed { get; set; }

        public DOPInfo DOPInfo { get; set; }

        public SVDetailCollection SatelliteDetails { get; set; }
    }
}
