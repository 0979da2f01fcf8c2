using System.Drawing;
using Brimeto.MGISSDK.Geometries;

namespace Brimeto.MGISSDK.Maps
{
    /// <summary>
    /// Keeps the user's location inside the map's clipping rectangle: the map area less the
    /// margins that panels cover.
    /// </summary>
    public class KeepInViewHelper
    {
        private Size _mapSize;
        private int _leftMargin, _topMargin, _rightMargin, _bottomMargin;

        public bool KeepMyLocationInView { get; set; }

        public void SetMapSize(int width, int height)
        {
            _mapSize = new Size(width, height);
        }

        public void SetMapMargins(int leftMargin, int topMargin, int rightMargin, int bottomMargin)
        {
            _leftMargin = leftMargin;
            _topMargin = topMargin;
            _rightMargin = rightMargin;
            _bottomMargin = bottomMargin;
        }

        private Rectangle ClippingRectangle
        {
            get
            {
                return Rectangle.FromLTRB(_leftMargin, _topMargin, _mapSize.Width - _rightMargin, _mapSize.Height - _bottomMargin);
            }
        }

        /// <summary>
        /// Gets whether the location is kept in view and the screen point has left the clipping
        /// rectangle.
        /// </summary>
        public bool IsAutoPanRequired(Point screenLocation)
        {
            Rectangle clip = ClippingRectangle;
            return KeepMyLocationInView && clip.Width > 0 && clip.Height > 0 && !clip.Contains(screenLocation);
        }

        /// <summary>
        /// As IsAutoPanRequired; newScreenLocation is the screen point to centre the map on so
        /// that the location comes to the centre of the clipping rectangle.
        /// </summary>
        public bool IsAutoPanRequired(Point screenLocation, out Point newScreenLocation)
        {
            Rectangle clip = ClippingRectangle;
            newScreenLocation = new Point(
                _mapSize.Width / 2 + screenLocation.X - (clip.Left + clip.Width / 2),
                _mapSize.Height / 2 + screenLocation.Y - (clip.Top + clip.Height / 2));
            return IsAutoPanRequired(screenLocation);
        }

        /// <summary>
        /// Grows extents about to fill the map so that they, and the location, fall within the
        /// clipping rectangle.
        /// </summary>
        public void ExpandExtentsToPreventAutoPan(Coordinate location, WorldRectangle extents)
        {
            extents.AddPoint(location);
            Rectangle clip = ClippingRectangle;
            if (clip.Width <= 0 || clip.Height <= 0)
                return;
            double worldPerPixelX = extents.Width / clip.Width, worldPerPixelY = extents.Height / clip.Height;
            extents.AddPoint(new Coordinate(extents.MinX - _leftMargin * worldPerPixelX, extents.MinY - _bottomMargin * worldPerPixelY));
            extents.AddPoint(new Coordinate(extents.MaxX + _rightMargin * worldPerPixelX, extents.MaxY + _topMargin * worldPerPixelY));
        }
    }
}
