using System;

namespace Brimeto.MGISSDK.Geometries
{
    /// <summary>
    /// A point: X and Y (longitude and latitude in radians for geographic data), with an optional
    /// Z (NaN when absent). Coordinate.Null is the empty coordinate.
    /// </summary>
    public struct Coordinate : IEquatable<Coordinate>
    {
        public static readonly Coordinate Null = new Coordinate(double.NaN, double.NaN);

        public Coordinate(double x, double y) : this(x, y, double.NaN) { }

        public Coordinate(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }
        public bool HasZ { get { return !double.IsNaN(Z); } }

        // double.Equals treats NaN as equal to NaN, so Null equals Null.
        public bool Equals(Coordinate other)
        {
            return X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);
        }

        public override bool Equals(object obj)
        {
            return obj is Coordinate && Equals((Coordinate)obj);
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ Z.GetHashCode();
        }

        public static bool operator ==(Coordinate a, Coordinate b) { return a.Equals(b); }
        public static bool operator !=(Coordinate a, Coordinate b) { return !a.Equals(b); }

        public override string ToString()
        {
            return HasZ ? string.Format("({0}, {1}, {2})", X, Y, Z) : string.Format("({0}, {1})", X, Y);
        }
    }
}
