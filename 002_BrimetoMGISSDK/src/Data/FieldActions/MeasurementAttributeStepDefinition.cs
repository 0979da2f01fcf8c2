using System.Xml.Serialization;
using Brimeto.MGISSDK.Data.Common;
using Brimeto.MGISSDK.Utilities;

namespace Brimeto.MGISSDK.Data.FieldActions
{
    /// <summary>
    /// An attribute step whose number is a measured distance or angle.
    /// </summary>
    public class MeasurementAttributeStepDefinition : AttributeStepDefinition
    {
        [XmlAttribute]
        public MeasurementType MeasurementType { get; set; }

        [XmlAttribute]
        public DistanceUnits DistanceUnits { get; set; }
    }
}
