using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Brimeto.MGISSDK.Data.Common;
using Brimeto.MGISSDK.Geometries;
using Brimeto.MGISSDK.Positions;

namespace Brimeto.MGISSDK.Data.Field
{
    /// <summary>
    /// A filled form of a job (a feature or an inspection): its attribute values, geometry and
    /// accuracy, its links to parent entities, and its status. Editing a stored entity makes it
    /// Edited; the job's StoreEntity makes it Stored (Updated when it existed before), and it is
    /// Synchronized once the server holds this state.
    /// </summary>
    [XmlRoot("Entity")]
    public class Entity
    {
        private static readonly XmlSerializer _serializer = new XmlSerializer(typeof(Entity));
        private Geometry _geometry;

        public Entity()
        {
            AttributeSet = new AttributeSet(OnEdited);
            OriginRelationships = new List<Relationship>();
            EstimatedAccuracy = new EstimatedAccuracy();
            WorkStatus = WorkStatus.New;
        }

        [XmlAttribute]
        public Guid ID { get; set; }

        [XmlAttribute]
        public Guid DefinitionID { get; set; }

        [XmlAttribute]
        public Guid JobID { get; set; }

        [XmlAttribute]
        public WorkStatus WorkStatus { get; set; }

        [XmlAttribute]
        public UpdateStatus UpdateStatus { get; set; }

        [XmlAttribute]
        public bool Synchronized { get; set; }

        /// <summary>
        /// True from the job's CreateNewEntity until the entity is first stored.
        /// </summary>
        [XmlIgnore]
        public bool IsNew { get; internal set; }

        [XmlIgnore]
        internal bool HasEdits { get; set; }

        [XmlIgnore]
        public Job Job { get; internal set; }

        [XmlIgnore]
        public EntityDefinition Definition { get; internal set; }

        [XmlIgnore]
        public AttributeSet AttributeSet { get; private set; }

        [XmlIgnore]
        public Geometry Geometry
        {
            get { return _geometry; }
            set
            {
                _geometry = value;
                OnEdited();
            }
        }

        public EstimatedAccuracy EstimatedAccuracy { get; set; }

        [XmlArray("Attributes")]
        [XmlArrayItem("Attribute")]
        public List<AttributeValue> SerializedAttributes
        {
            get { return AttributeSet.Values; }
        }

        [XmlElement("Geometry")]
        public GeometryData SerializedGeometry
        {
            get { return _geometry == null ? null : new GeometryData(_geometry); }
            set { _geometry = value == null ? null : value.ToGeometry(); }
        }

        /// <summary>
        /// The links from this entity's parents to it.
        /// </summary>
        [XmlArrayItem("Relationship")]
        public List<Relationship> OriginRelationships { get; set; }

        /// <summary>
        /// The entities of the job linked to this one as its children.
        /// </summary>
        public ReadOnlyCollection<Entity> GetDestinationRelatedEntities()
        {
            if (Job == null)
                return new List<Entity>().AsReadOnly();
            return Job.Entities.Where(e => e.OriginRelationships.Any(r => r.OriginID == ID)).ToList().AsReadOnly();
        }

        /// <summary>
        /// The entities of the job this one is linked to as a child.
        /// </summary>
        public ReadOnlyCollection<Entity> GetOriginRelatedEntities()
        {
            return OriginRelationships.Select(r => r.Origin).Where(e => e != null).ToList().AsReadOnly();
        }

        /// <summary>
        /// Reads an entity document (the form the device stores and the server exchanges).
        /// </summary>
        public static Entity Load(Stream stream)
        {
            var entity = (Entity)_serializer.Deserialize(stream);
            foreach (AttributeValue value in entity.AttributeSet.Values)
                value.Owner = entity.AttributeSet;
            return entity;
        }

        public static void Save(Entity entity, Stream stream)
        {
            _serializer.Serialize(stream, entity);
        }

        private void OnEdited()
        {
            HasEdits = true;
            if (WorkStatus == WorkStatus.Stored || WorkStatus == WorkStatus.WorkStatusCompleted)
                WorkStatus = WorkStatus.Edited;
        }
    }
}
