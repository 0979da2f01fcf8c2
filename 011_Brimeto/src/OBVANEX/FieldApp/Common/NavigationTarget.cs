/*
 * Holds what the navigation controller steers toward: a geometry, an arbitrary tag, an optional
 * color copied into each NavigationInfo, and the resolved target coordinate. Every constructor
 * starts TargetCoordinate at Coordinate.Null, which makes the controller choose the nearest vertex
 * on the next position.
 */
using System;
using Brimeto.MGISSDK.Geometries;
using System.Drawing;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    public class NavigationTarget
    {
        public Geometry TargetGeometry { get; set; }
        public Object Tag { get; set; }
        public Coordinate TargetCoordinate { get; set; }

        /// <summary>
        /// Only the three-argument constructor sets this color; the other constructors leave it
        /// null.
        /// </summary>
        public Color? Color { get; private set; }

        public NavigationTarget(Geometry targetGeometry)
        {
            TargetGeometry = targetGeometry;
            TargetCoordinate = Coordinate.Null;
        }

        public NavigationTarget(Geometry targetGeometry, Object tag)
        {
            TargetGeometry = targetGeometry;
            Tag = tag;
            TargetCoordinate = Coordinate.Null;
        }

        public NavigationTarget(Geometry targetGeometry, Color? color, Object tag)
        {
            Color = color;
            TargetGeometry = targetGeometry;
            Tag = tag;
            TargetCoordinate = Coordinate.Null;
        }
    }
}
