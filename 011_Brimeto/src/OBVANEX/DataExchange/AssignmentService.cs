/*
 * XML-serializable records for field data exchange. Each property marked XmlAttribute is written
 * as an attribute of its element, and each XmlArray property becomes a named wrapper element
 * around its list. Assignments gathers assigned project, configuration and job IDs, plus links
 * between projects and configurations. FieldSystemConfigurationAndDatum pairs a configuration with
 * its coordinate system. None of these types has behaviour beyond get and set.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Brimeto.MGISSDK.Data;
using Brimeto.MGISSDK.Data.Common;
using Brimeto.MGISSDK.Data.Field;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.FieldApp.Common;
using Brimeto.OBVANEX.Resources;
using Brimeto.OBVANEX.Utilities;

namespace Brimeto.OBVANEX.DataExchange
{
    /// <summary>
    /// Field DEX assignment docs
    /// </summary>
    public class AssignedJobID
    {
        [XmlAttribute]
        public Guid ID { get; set; }
    }

    /// <summary>
    /// An assigned project's identifier and its timestamp, both serialized as XML attributes.
    /// </summary>
    public class AssignedProjectID
    {
        [XmlAttribute]
        public Guid ID { get; set; }
        [XmlAttribute]
        public DateTime TimeStamp { get; set; }
    }

    /// <summary>
    /// Contains all AssignedProjectIDs and AssignedFieldSystemConfigurationIDs that have been downloaded
    /// </summary>
    public class Assignments
    {
        [XmlArray(ElementName = "AssignedProjectIDs")]
        public List<AssignedProjectID> AssignedProjectIDs { get; set; }

        [XmlArray(ElementName = "AssignedFieldSystemConfigurationIDs")]
        public List<AssignedFieldSystemConfigurationID> AssignedFieldSystemConfigurationIDs { get; set; }

        [XmlArray(ElementName = "ProjectConfigurationAssociations")]
        public List<ProjectConfigurationAssociation> ProjectConfigurationAssociations { get; set; }

        [XmlArray(ElementName = "AssignedJobIDs")]
        public List<AssignedJobID> AssignedJobIDs { get; set; }
    }

    public class AssignedFieldSystemConfigurationID
    {
        [XmlAttribute]
        public Guid ID { get; set; }
        [XmlAttribute]
        public DateTime TimeStamp { get; set; }
    }

    /// <summary>
    /// Links one project ID to one configuration ID; a list of these can map a project to several
    /// configurations.
    /// </summary>
    public class ProjectConfigurationAssociation
    {
        [XmlAttribute]
        public Guid ProjectID { get; set; }
        [XmlAttribute]
        public Guid ConfigurationID { get; set; }
    }

    /// <summary>
    /// Neither property has XmlAttribute, so both are serialized as child elements rather than
    /// attributes.
    /// </summary>
    public class FieldSystemConfigurationAndDatum
    {
        public DE_FieldSystemConfiguration FieldSystemConfiguration { get; set; }
        public DE_CoordinateSystem Datum { get; set; }
    }
}
