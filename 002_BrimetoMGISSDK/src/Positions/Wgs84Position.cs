namespace Brimeto.MGISSDK.Positions
{
    /// <summary>
    /// A WGS84 position: latitude and longitude in radians, height in meters, with optional accuracies.
    /// </summary>
    public class Wgs84Position
    {
        public Wgs84Position(double latitude, double longitude, double height)
        {
            Latitude = latitude;
            Longitude = longitude;
            Height = height;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Height { get; set; }
        public double? HorizontalAccuracy { get; set; }
        public double? VerticalAccuracy { get; set; }
    }
}
