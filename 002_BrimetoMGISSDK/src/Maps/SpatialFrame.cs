using System;
using System.Drawing;
using Brimeto.MGISSDK.Geometries;

namespace Brimeto.MGISSDK.Maps
{
    /// <summary>
    /// Converts between world coordinates (X east, Y north) and device pixels (X right, Y down)
    /// for a map that shows VisibleExtents on a DeviceSize area: the extents' centre lies at the
    /// device's centre, and X and Y each have their own scale.
    /// </summary>
    public class SpatialFrame
    {
        public SpatialFrame()
        {
            VisibleExtents = new WorldRectangle();
        }

        public Size DeviceSize { get; set; }

        public WorldUnits WorldUnits { get; set; }

        public WorldRectangle VisibleExtents { get; private set; }

        /// <summary>
        /// Gets whether the frame has a device size and visible extents with an area.
        /// </summary>
        public bool IsValid
        {
            get { return DeviceSize.Width > 0 && DeviceSize.Height > 0 && VisibleExtents.Width > 0 && VisibleExtents.Height > 0; }
        }

        public void SetVisibleExtents(WorldRectangle extents)
        {
            VisibleExtents = extents;
        }

        public Point WorldToDevice(Coordinate coordinate)
        {
            CheckValid();
            return new Point(
                (int)Math.Round((coordinate.X - VisibleExtents.MinX) * DeviceSize.Width / VisibleExtents.Width),
                (int)Math.Round((VisibleExtents.MaxY - coordinate.Y) * DeviceSize.Height / VisibleExtents.Height));
        }

        public Coordinate DeviceToWorld(Point point)
        {
            return new Coordinate(DeviceToWorldX(point.X), DeviceToWorldY(point.Y));
        }

        public double DeviceToWorldX(int x)
        {
            CheckValid();
            return VisibleExtents.MinX + x * VisibleExtents.Width / DeviceSize.Width;
        }

        public double DeviceToWorldY(int y)
        {
            CheckValid();
            return VisibleExtents.MaxY - y * VisibleExtents.Height / DeviceSize.Height;
        }

        private void CheckValid()
        {
            if (!IsValid)
                throw new InvalidOperationException("The spatial frame has no device size or visible extents");
        }
    }
}
