/*
 * Tracks an axis-aligned box by its four bounds, which can be grown point by point from an empty
 * state. The empty state uses inverted infinite bounds, so IsSet is false and Width, Height and
 * Center fall back to 0 and Coordinate.Null. Contains, IntersectsWith, AddMargin and Resize return
 * false or do nothing on an unset box, and Union ignores an unset argument.
 */
using System;

namespace Brimeto.MGISSDK.Geometries
{
    /// <summary>
    /// An axis-aligned rectangle in world coordinates. A new rectangle is unset (empty) until a
    /// point or another rectangle is added.
    /// </summary>
    public class WorldRectangle
    {
        public WorldRectangle()
        {
            // The first AddPoint then sets all four bounds to that point, since Min(+inf, x) = x
            // and Max(-inf, x) = x.
            MinX = MinY = double.PositiveInfinity;
            MaxX = MaxY = double.NegativeInfinity;
        }

        public WorldRectangle(double minX, double minY, double maxX, double maxY)
        {
            // Arguments may come in either order; (5, 0, 1, 3) gives MinX 1, MaxX 5, MinY 0, MaxY
            // 3.
            MinX = Math.Min(minX, maxX);
            MinY = Math.Min(minY, maxY);
            MaxX = Math.Max(minX, maxX);
            MaxY = Math.Max(minY, maxY);
        }

        public double MinX { get; private set; }
        public double MinY { get; private set; }
        public double MaxX { get; private set; }
        public double MaxY { get; private set; }

        /// <summary>
        /// A box holding a single point has zero width and height but is still set.
        /// </summary>
        public bool IsSet { get { return MinX <= MaxX && MinY <= MaxY; } }
        public double Width { get { return IsSet ? MaxX - MinX : 0; } }
        public double Height { get { return IsSet ? MaxY - MinY : 0; } }
        public Coordinate Center { get { return IsSet ? new Coordinate((MinX + MaxX) / 2, (MinY + MaxY) / 2) : Coordinate.Null; } }

        public void AddPoint(Coordinate coordinate)
        {
            // Null coordinates are skipped, so an empty point geometry leaves the box unchanged.
            if (coordinate == Coordinate.Null)
                return;
            MinX = Math.Min(MinX, coordinate.X);
            MinY = Math.Min(MinY, coordinate.Y);
            MaxX = Math.Max(MaxX, coordinate.X);
            MaxY = Math.Max(MaxY, coordinate.Y);
        }

        /// <summary>
        /// Grows this rectangle to cover another one; an unset rectangle adds nothing.
        /// </summary>
        public void Union(WorldRectangle other)
        {
            if (other == null || !other.IsSet)
                return;
            // Adding the two opposite corners is enough to cover the whole other box.
            AddPoint(new Coordinate(other.MinX, other.MinY));
            AddPoint(new Coordinate(other.MaxX, other.MaxY));
        }

        public bool Contains(WorldRectangle other)
        {
            // Edges count as inside, so a set box contains itself.
            return IsSet && other != null && other.IsSet &&
                other.MinX >= MinX && other.MaxX <= MaxX && other.MinY >= MinY && other.MaxY <= MaxY;
        }

        public bool Contains(Coordinate coordinate)
        {
            return IsSet && coordinate.X >= MinX && coordinate.X <= MaxX && coordinate.Y >= MinY && coordinate.Y <= MaxY;
        }

        public bool IntersectsWith(WorldRectangle other)
        {
            // Touching edges count, so boxes that share only an edge or a corner intersect.
            return IsSet && other != null && other.IsSet &&
                other.MinX <= MaxX && other.MaxX >= MinX && other.MinY <= MaxY && other.MaxY >= MinY;
        }

        /// <summary>
        /// Moves every side out by the margin.
        /// </summary>
        public void AddMargin(double margin)
        {
            if (!IsSet)
                return;
            // A negative margin shrinks the box; one larger than half the width or height inverts
            // it and makes IsSet false.
            MinX -= margin;
            MinY -= margin;
            MaxX += margin;
            MaxY += margin;
        }

        /// <summary>
        /// Scales the width and height by the factor about the centre.
        /// </summary>
        public void Resize(double factor)
        {
            if (!IsSet)
                return;
            // Factor 2 on a 10 by 4 box centred at (0, 0) gives X from -10 to 10 and Y from -4 to
            // 4. The centre is read before any bound changes.
            double halfWidth = Width * factor / 2, halfHeight = Height * factor / 2;
            Coordinate center = Center;
            MinX = center.X - halfWidth;
            MaxX = center.X + halfWidth;
            MinY = center.Y - halfHeight;
            MaxY = center.Y + halfHeight;
        }
    }
}
