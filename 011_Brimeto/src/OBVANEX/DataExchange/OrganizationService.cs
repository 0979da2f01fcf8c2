/*
 * Two XML-serializable settings records, all written as attributes: the organization's unit system
 * for field use, and software update levels and URLs, with separate values for Windows.
 */
using System.Xml.Serialization;
using Brimeto.MGISSDK.Utilities;

namespace Brimeto.OBVANEX.DataExchange
{
    public class OrganizationFieldSettings
    {
        [XmlAttribute]
        public UnitSystem UnitSystem { get; set; }
    }

    public class SystemSettings
    {
        [XmlAttribute]
        public string SoftwareUpdateLevel { get; set; }

        [XmlAttribute]
        public string SoftwareUpdateUrl { get; set; }

        [XmlAttribute]
        public string WindowsSoftwareUpdateLevel { get; set; }

        [XmlAttribute]
        public string WindowsSoftwareUpdateUrl { get; set; }
    }
}
