/*
 * Groups map features under one name, geometry type and symbol, with a drawing order and
 * visibility and selectability flags. The three query methods scan only visible features and
 * append matches to a collection the caller passes in, so results from several layers can be
 * gathered into one; none of them clears it first.
 */
using System.Collections.Generic;
using System.Linq;
using Brimeto.MGISSDK.Geometries;

namespace Brimeto.OBVANEX.FieldApp.Maps
{
    public class MapLayer
    {
        public string Name { get; private set; }
        public GeometryType GeometryType { get; private set; }
        public Symbol Symbol { get; private set; }

        public List<MapFeature> Features { get; private set; }

        public int ZOrder { get; set; }
        public bool IsVisible { get; set; }
        public bool IsSelectable { get; set; }

        internal MapLayer(string name, GeometryType geometryType, Symbol symbol)
        {
            Name = name;
            GeometryType = geometryType;
            Symbol = symbol;
            Features = new List<MapFeature>();

            IsVisible = true;
            IsSelectable = true;
        }

        /// <summary>
        /// Tests the geometry itself against the rectangle, so a feature that only crosses the edge
        /// still counts; features without geometry are skipped.
        /// </summary>
        public void FindAllFeaturesThatIntersectWith(WorldRectangle rect, ICollection<MapFeature> intersectingFeatures)
        {
            foreach (var mapFeature in Features.Where(x => x.Visible))
            {
                if (mapFeature.Geometry != null && mapFeature.Geometry.IntersectsWith(rect))
                    intersectingFeatures.Add(mapFeature);
            }
        }

        /// <summary>
        /// Tests only the bounding box, so a feature matches when its whole box lies inside the
        /// rectangle; partly overlapping ones are left out.
        /// </summary>
        public void FindAllFeaturesContainedWithin(WorldRectangle rect, ICollection<MapFeature> containedFeatures)
        {
            foreach (var mapFeature in Features.Where(x => x.Visible))
            {
                if (mapFeature.Geometry != null && rect.Contains(mapFeature.Geometry.BoundingBox))
                    containedFeatures.Add(mapFeature);
            }
        }

        public void FindAllFeaturesThatContain(Coordinate coord, ICollection<MapFeature> enclosingFeatures)
        {
            // Only polygon layers are searched, because each feature's geometry is then cast to
            // PolygonGeometry for the point-inside test.
            if (GeometryType != GeometryType.Polygon)
                return;
            foreach (var mapFeature in Features.Where(x => x.Visible))
            {
                if (mapFeature.Geometry != null && ((PolygonGeometry)mapFeature.Geometry).IsPointInside(coord))
                    enclosingFeatures.Add(mapFeature);
            }
        }

    }
}
