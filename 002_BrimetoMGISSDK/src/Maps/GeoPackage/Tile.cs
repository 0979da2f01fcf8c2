namespace Brimeto.MGISSDK.Maps.GeoPackage
{
    /// <summary>
    /// One map tile: its image bytes (PNG or JPEG) as the GeoPackage stores them.
    /// </summary>
    public class Tile
    {
        internal Tile(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }
    }
}
