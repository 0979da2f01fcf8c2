/*
 * Checks how SpatialFrame maps world coordinates to pixels and back, and when KeepInViewHelper
 * pans so that a location stays clear of a margin.
 */
using System.Drawing;
using Brimeto.MGISSDK.Geometries;
using Brimeto.MGISSDK.Maps;
using Brimeto.MGISSDK.Utilities;
using Xunit;

namespace Brimeto.MGISSDK.Tests
{
    public class MapFrameTests
    {
        [Fact]
        public void WorldToDeviceAndBackRoundTrips()
        {
            var frame = new SpatialFrame();
            frame.WorldUnits = new WorldUnits(AngleUnits.Degrees);
            // The frame is not valid until it has both a device size and visible extents.
            Assert.False(frame.IsValid);
            frame.DeviceSize = new Size(200, 100);
            frame.SetVisibleExtents(new WorldRectangle(10, 40, 20, 45));
            Assert.True(frame.IsValid);

            // Device Y grows downward: the top left pixel is the extents' west and north edges.
            Assert.Equal(new Point(0, 0), frame.WorldToDevice(new Coordinate(10, 45)));
            Point point = frame.WorldToDevice(new Coordinate(17.5, 41));
            // The 10 by 5 degree extents fill 200 by 100 pixels at 20 pixels per degree: x 17.5 is
            // 7.5 east of 10, giving 150, and y 41 is 4 below 45, giving 80.
            Assert.Equal(new Point(150, 80), point);
            Coordinate back = frame.DeviceToWorld(point);
            Assert.Equal(17.5, back.X, 9);
            Assert.Equal(41, back.Y, 9);
        }

        [Fact]
        public void AutoPanOnlyWhenKeptInViewAndOutsideTheMargins()
        {
            var helper = new KeepInViewHelper();
            helper.SetMapSize(200, 100);
            helper.SetMapMargins(0, 0, 0, 40);
            Point centre;
            // KeepMyLocationInView is still off, so there is no pan even for a point below the
            // margin.
            Assert.False(helper.IsAutoPanRequired(new Point(100, 70), out centre));

            helper.KeepMyLocationInView = true;
            Assert.False(helper.IsAutoPanRequired(new Point(100, 50)));
            // Below the panel's top edge: pan so the location lands mid-way in the area left above it.
            Assert.True(helper.IsAutoPanRequired(new Point(100, 70), out centre));
            // A 40-pixel margin at the bottom leaves rows 0 to 60. Putting the location at their
            // middle, 30, moves it up 40 pixels, so the centre moves from 50 to 90.
            Assert.Equal(new Point(100, 90), centre);
        }
    }
}
