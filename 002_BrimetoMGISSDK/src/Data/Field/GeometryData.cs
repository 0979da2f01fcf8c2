using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using Brimeto.MGISSDK.Geometries;

namespace Brimeto.MGISSDK.Data.Field
{
    /// <summary>
    /// The serialized form of a geometry: its type, and its coordinates as "x y z" triples
    /// separated by ';' (invariant culture, round-trip precision, NaN for a missing z).
    /// </summary>
    public class GeometryData
    {
        public GeometryData()
        {
        }

        public GeometryData(Geometry geometry)
        {
            Type = geometry.GeometryType;
            Coordinates = string.Join(";", geometry.GetCoordinates().Select(c =>
                string.Format(CultureInfo.InvariantCulture, "{0:R} {1:R} {2:R}", c.X, c.Y, c.Z)));
        }

        [XmlAttribute]
        public GeometryType Type { get; set; }

        [XmlText]
        public string Coordinates { get; set; }

        public Geometry ToGeometry()
        {
            var coordinates = new List<Coordinate>();
            if (!string.IsNullOrEmpty(Coordinates))
            {
                foreach (string triple in Coordinates.Split(';'))
                {
                    double[] xyz = triple.Split(' ').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                    coordinates.Add(new Coordinate(xyz[0], xyz[1], xyz[2]));
                }
            }
            Geometry geometry = Geometry.Create(Type);
            geometry.SetCoordinates(coordinates);
            return geometry;
        }
    }
}
