using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using Brimeto.MGISSDK.Data.Common;

namespace Brimeto.MGISSDK.Data.Field
{
    /// <summary>
    /// A task of a project and the entities collected in it. Every project has one default job
    /// (its ID is the project's) for work outside the assigned tasks.
    /// </summary>
    public class Job
    {
        // Copied on each change (under the lock), so a list read on one thread stays whole while
        // another (the sync) stores entities.
        private List<Entity> _entities = new List<Entity>();
        private readonly object _entitiesLock = new object();
        private Session _currentSession;

        [XmlAttribute]
        public Guid ID { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        public string Notes { get; set; }

        [XmlAttribute]
        public bool IsDefaultJob { get; set; }

        /// <summary>
        /// Set when the job was completed on the device and waits to go back to the server.
        /// </summary>
        [XmlAttribute]
        public bool PendingReturn { get; set; }

        [XmlAttribute]
        public CompletionStatus CompletionStatus { get; set; }

        [XmlAttribute]
        public int EntitiesToDownload { get; set; }

        [XmlIgnore]
        public Project Project { get; internal set; }

        [XmlIgnore]
        public ReadOnlyCollection<Entity> Entities
        {
            get { return _entities.AsReadOnly(); }
        }

        /// <summary>
        /// The session work is done in now; a new one begins on first use after EndSession.
        /// </summary>
        [XmlIgnore]
        public Session CurrentSession
        {
            get { return _currentSession ?? (_currentSession = new Session()); }
        }

        public void EndSession()
        {
            _currentSession = null;
        }

        public int GetEntityCount()
        {
            return _entities.Count;
        }

        public Entity GetEntity(Guid id)
        {
            return _entities.Find(e => e.ID == id);
        }

        /// <summary>
        /// Counts the features of the job (entities of forms no relationship leads to: inspections
        /// and sub-inspections are work on a feature, not work of their own), and those of them
        /// whose work is done: inspected (an inspection of it stored), updated on the device, or
        /// completed.
        /// </summary>
        public void GetWorkStatistics(out long workNeeded, out long workComplete)
        {
            var inspected = new HashSet<Guid>(_entities.Where(e => e.WorkStatus == WorkStatus.Stored).SelectMany(e => e.OriginRelationships).Select(r => r.OriginID));
            List<Entity> features = _entities.Where(e => !Project.RelationshipDefinitions.Any(r => r.DestinationID == e.DefinitionID)).ToList();
            workNeeded = features.Count;
            workComplete = features.Count(e => inspected.Contains(e.ID) || e.UpdateStatus == UpdateStatus.Updated || e.WorkStatus == WorkStatus.WorkStatusCompleted);
        }

        /// <summary>
        /// A new entity of the form, with an unset value for each attribute. It joins the job when
        /// it is stored.
        /// </summary>
        public Entity CreateNewEntity(EntityDefinition definition)
        {
            var entity = new Entity { ID = Guid.NewGuid(), DefinitionID = definition.ID, JobID = ID, Job = this, Definition = definition, IsNew = true };
            foreach (AttributeDefinition attributeDefinition in definition.Attributes)
                entity.AttributeSet.AddAttribute(attributeDefinition);
            entity.HasEdits = false;
            return entity;
        }

        /// <summary>
        /// Links two entities; the link is kept with the destination and stored with it.
        /// </summary>
        public void AddRelationship(Relationship relationship)
        {
            relationship.Job = this;
            relationship.Destination.OriginRelationships.Add(relationship);
        }

        /// <summary>
        /// The links from the given entity to its children.
        /// </summary>
        public ReadOnlyCollection<Relationship> GetRelatedOriginsForEntity(Guid entityId)
        {
            return _entities.SelectMany(e => e.OriginRelationships).Where(r => r.OriginID == entityId).ToList().AsReadOnly();
        }

        /// <summary>
        /// Stores an entity the user saved: a new, in-progress or edited one becomes Stored, an
        /// existing one that was edited becomes Updated, and it waits to be synchronized.
        /// </summary>
        public void StoreEntity(Entity entity)
        {
            if (entity.WorkStatus == WorkStatus.New || entity.WorkStatus == WorkStatus.InProgress || entity.WorkStatus == WorkStatus.Edited)
                entity.WorkStatus = WorkStatus.Stored;
            if (!entity.IsNew && entity.HasEdits)
                entity.UpdateStatus = UpdateStatus.Updated;
            entity.IsNew = false;
            entity.HasEdits = false;
            entity.Synchronized = false;
            Write(entity);
        }

        /// <summary>
        /// Stores an entity as the server holds it (one sent, or one received), with its status
        /// unchanged; it replaces an entity of the same ID.
        /// </summary>
        public void StoreSynchronizedEntity(Entity entity)
        {
            entity.IsNew = false;
            entity.HasEdits = false;
            entity.Synchronized = true;
            Write(entity);
        }

        private void Write(Entity entity)
        {
            Attach(entity);
            if (Project != null && Project.DataManager != null)
                Project.DataManager.WriteEntity(Project, entity);
        }

        internal void Attach(Entity entity)
        {
            lock (_entitiesLock)
            {
                var entities = new List<Entity>(_entities);
                int index = entities.FindIndex(e => e.ID == entity.ID);
                if (index < 0)
                    entities.Add(entity);
                else
                    entities[index] = entity;
                _entities = entities;
            }
            entity.Job = this;
            entity.JobID = ID;
            if (Project != null)
                entity.Definition = Project.GetEntityDefinition(entity.DefinitionID);
            foreach (Relationship relationship in entity.OriginRelationships)
                relationship.Job = this;
        }
    }
}
