/*
 * Holds one item drawn on a map: its layer name, geometry and linked entity, with flags for
 * visibility, dragging, editing and collected-layer status. Instances come only from the internal
 * constructors, which start every feature visible and not being edited; the three-argument form
 * makes it non-draggable.
 */
using System;
using Brimeto.MGISSDK.Data.Field;
using Brimeto.MGISSDK.Geometries;

namespace Brimeto.OBVANEX.FieldApp.Maps
{
    public class MapFeature
    {
        public string LayerName { get; private set; }
        public Geometry Geometry { get; internal set; }
        /// <summary>
        /// Returns Guid.Empty when no entity is linked.
        /// </summary>
        public Guid FeatureId { get { return Entity == null ? Guid.Empty : Entity.ID; } }
        public bool Draggable { get; private set; }
        public bool Visible { get; set; }
        public bool BeingEdited { get; set; }
        public bool IsCollectedLayer { get; set; }
        public Entity Entity { get; private set; }


        internal MapFeature(string layerName, Geometry geometry, Entity entity) : this(layerName, geometry, entity, false) { }
        internal MapFeature(string layerName, Geometry geometry, Entity entity, bool draggable)
        {
            LayerName = layerName;
            Geometry = geometry;
            Entity = entity;

            Draggable = draggable;
            Visible = true;
            BeingEdited = false;
        }
    }
}
