/*
 * Holds a geometry type, a nullable color and a work status for a feature, filled from explicit
 * values, from an entity definition's symbol, or from an entity. Only the entity constructor sets
 * the work status; the other two leave its default.
 */
using System.Drawing;
using Brimeto.MGISSDK.Data.Common;
using Brimeto.MGISSDK.Data.Field;
using Brimeto.MGISSDK.Geometries;
using Brimeto.OBVANEX.Utilities;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    public class FeatureImageData
    {
        public GeometryType GeometryType { get; set; }
        /// <summary>
        /// Nullable, though the first constructor always gives a value; the others store whatever
        /// the symbol lookup returns.
        /// </summary>
        public Color? Color { get; set; }
        public WorkStatus EntityWorkStatus { get; set; }

        public FeatureImageData(GeometryType type, Color color)
        {
            GeometryType = type;
            Color = color;
        }

        public FeatureImageData(EntityDefinition definition)
        {
            GeometryType = definition.GeometryType;
            Color = SymbolHelper.GetSymbolColor(definition.Symbol);
        }

        public FeatureImageData(Entity entity)
        {
            GeometryType = entity.Definition.GeometryType;
            Color = SymbolHelper.GetSymbolColor(entity.Definition.Symbol);
            EntityWorkStatus = entity.WorkStatus;
        }
    }
}
