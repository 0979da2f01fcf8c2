using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Xml.Serialization;
using Brimeto.MGISSDK.Data.Common;
using Brimeto.MGISSDK.Data.FieldActions;
using Brimeto.MGISSDK.Geometries;

namespace Brimeto.MGISSDK.Data.Field
{
    /// <summary>
    /// A form: the kind of entity it collects ("Feature", "Inspection" or "Subinspection" in
    /// ApplicationData), its geometry and accuracy rules, its attributes, its field actions and
    /// how its layer is drawn (SymbolColor, an HTML colour, and SymbolSize).
    /// </summary>
    public class EntityDefinition
    {
        public EntityDefinition()
        {
            Attributes = new List<AttributeDefinition>();
            FieldActionDefinitions = new List<FieldActionDefinition>();
            SymbolSize = 2;
        }

        [XmlAttribute]
        public Guid ID { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string ApplicationData { get; set; }

        [XmlAttribute]
        public GeometryType GeometryType { get; set; }

        [XmlAttribute]
        public bool GeometryCollectionRequired { get; set; }

        /// <summary>
        /// The horizontal accuracy in meters positions must reach, or null for none.
        /// </summary>
        public double? HorizontalRealTimeAccuracy { get; set; }

        [XmlAttribute]
        public bool AllowOverrideForAccuracyLimit { get; set; }

        [XmlAttribute]
        public int ZOrder { get; set; }

        [XmlAttribute]
        public string SymbolColor { get; set; }

        [XmlAttribute]
        public int SymbolSize { get; set; }

        [XmlIgnore]
        public Symbol Symbol
        {
            get
            {
                Color color = string.IsNullOrEmpty(SymbolColor) ? Color.Red : ColorTranslator.FromHtml(SymbolColor);
                switch (GeometryType)
                {
                    case GeometryType.Line: return new LineSymbol(color, SymbolSize);
                    case GeometryType.Polygon: return new PolygonSymbol(Color.FromArgb(64, color), color, SymbolSize);
                    default: return new MarkerSymbol(MarkerType.Circle, SymbolSize, color);
                }
            }
        }

        [XmlArrayItem("Attribute")]
        public List<AttributeDefinition> Attributes { get; set; }

        [XmlArrayItem("FieldAction")]
        public List<FieldActionDefinition> FieldActionDefinitions { get; set; }

        /// <summary>
        /// The form's field actions; copies of them when clone is set.
        /// </summary>
        public ReadOnlyCollection<FieldActionDefinition> GetFieldActionDefinitions(bool clone)
        {
            return (clone ? FieldActionDefinitions.ConvertAll(f => f.Clone()) : FieldActionDefinitions).AsReadOnly();
        }

        private AttributeDefinition GetAttributeDefinition(string name)
        {
            return Attributes.Find(a => a.Name == name);
        }

        /// <summary>
        /// Points every attribute step at the attribute it names.
        /// </summary>
        internal void ResolveSteps()
        {
            foreach (FieldActionDefinition fieldAction in FieldActionDefinitions)
                foreach (FieldActionView view in fieldAction.Views)
                    ResolveSteps(view.Steps);
        }

        private void ResolveSteps(List<StepDefinition> steps)
        {
            foreach (StepDefinition step in steps)
            {
                var attributeStep = step as AttributeStepDefinition;
                if (attributeStep != null)
                    attributeStep.AttributeDefinition = GetAttributeDefinition(attributeStep.AttributeName);
                else if (step is GroupStepDefinition)
                    ResolveSteps(((GroupStepDefinition)step).Steps);
            }
        }
    }
}
