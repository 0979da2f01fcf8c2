using System.Collections.Generic;

namespace Brimeto.MGISSDK.Maps.GeoPackage
{
    /// <summary>
    /// A tile table of a GeoPackage (a "tiles" row of gpkg_contents) with the zoom levels that
    /// gpkg_tile_matrix lists for it.
    /// </summary>
    public class TilePackage
    {
        internal TilePackage(string tableName, List<int> zoomLevels)
        {
            TableName = tableName;
            ZoomLevels = zoomLevels;
        }

        public string TableName { get; private set; }

        internal List<int> ZoomLevels { get; private set; }
    }
}
