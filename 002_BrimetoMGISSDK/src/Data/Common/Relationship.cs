/*
 * Links two entities of a job under a relationship definition, keeping only their IDs in the XML.
 * The objects themselves are looked up through the owning job and its project. Each setter keeps
 * its object and ID in step. A deserialized link stays unresolved until its Job is set.
 */
using System;
using System.Xml.Serialization;
using Brimeto.MGISSDK.Data.Field;

namespace Brimeto.MGISSDK.Data.Common
{
    /// <summary>
    /// A link in a job from an origin entity (the parent) to a destination entity (the child form
    /// filled for it), of one relationship definition. It is stored with its destination.
    /// </summary>
    public class Relationship
    {
        private Entity _origin;
        private Entity _destination;
        private RelationshipDefinition _relationshipDefinition;

        /// <summary>
        /// For the serializer only.
        /// </summary>
        public Relationship()
        {
        }

        public Relationship(DataManager dataManager, Job job, RelationshipDefinition relationshipDefinition)
        {
            Job = job;
            RelationshipDefinition = relationshipDefinition;
        }

        [XmlIgnore]
        internal Job Job { get; set; }

        [XmlAttribute]
        public Guid RelationshipDefinitionID { get; set; }

        [XmlAttribute]
        public Guid OriginID { get; set; }

        [XmlAttribute]
        public Guid DestinationID { get; set; }

        [XmlIgnore]
        public RelationshipDefinition RelationshipDefinition
        {
            get
            {
                // The definition is looked up once and then cached. A lookup that finds nothing is
                // tried again on the next read.
                if (_relationshipDefinition == null && Job != null && Job.Project != null)
                    _relationshipDefinition = Job.Project.GetRelationshipDefinition(RelationshipDefinitionID);
                return _relationshipDefinition;
            }
            private set
            {
                _relationshipDefinition = value;
                RelationshipDefinitionID = value == null ? Guid.Empty : value.ID;
            }
        }

        [XmlIgnore]
        public Entity Origin
        {
            // An entity given through the setter is returned as it is. Otherwise each read looks
            // the entity up in the job by OriginID, and nothing is cached.
            get { return _origin ?? (Job == null ? null : Job.GetEntity(OriginID)); }
            set
            {
                _origin = value;
                // Setting null stores Guid.Empty as the ID.
                OriginID = value == null ? Guid.Empty : value.ID;
            }
        }

        [XmlIgnore]
        public Entity Destination
        {
            // Resolves the same way as Origin, from DestinationID.
            get { return _destination ?? (Job == null ? null : Job.GetEntity(DestinationID)); }
            set
            {
                _destination = value;
                DestinationID = value == null ? Guid.Empty : value.ID;
            }
        }
    }
}
