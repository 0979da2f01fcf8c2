using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Brimeto.MGISSDK.Data.Field
{
    /// <summary>
    /// A project: its forms (entity definitions) and the relationships between them, its jobs and
    /// its map caches. This is one XML document, the form the device stores and the server sends;
    /// the entities of its jobs are documents of their own.
    /// </summary>
    [XmlRoot("Project")]
    public class Project
    {
        private static readonly XmlSerializer _serializer = new XmlSerializer(typeof(Project));

        public Project()
        {
            EntityDefinitions = new List<EntityDefinition>();
            RelationshipDefinitions = new List<RelationshipDefinition>();
            Jobs = new List<Job>();
            MapCaches = new List<MapCache>();
        }

        [XmlAttribute]
        public Guid ID { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        public string Description { get; set; }

        [XmlArrayItem("EntityDefinition")]
        public List<EntityDefinition> EntityDefinitions { get; set; }

        [XmlArrayItem("RelationshipDefinition")]
        public List<RelationshipDefinition> RelationshipDefinitions { get; set; }

        [XmlArrayItem("Job")]
        public List<Job> Jobs { get; set; }

        [XmlArrayItem("MapCache")]
        public List<MapCache> MapCaches { get; set; }

        [XmlIgnore]
        internal DataManager DataManager { get; set; }

        public EntityDefinition GetEntityDefinition(Guid id)
        {
            return EntityDefinitions.Find(d => d.ID == id);
        }

        public RelationshipDefinition GetRelationshipDefinition(Guid id)
        {
            return RelationshipDefinitions.Find(r => r.ID == id);
        }

        public List<RelationshipDefinition> GetRelationshipDefinitions()
        {
            return RelationshipDefinitions;
        }

        /// <summary>
        /// The forms that are children of the given form.
        /// </summary>
        public List<EntityDefinition> GetDestinationRelatedEntityDefinitions(EntityDefinition definition)
        {
            var definitions = new List<EntityDefinition>();
            foreach (RelationshipDefinition relationship in RelationshipDefinitions)
            {
                EntityDefinition destination = GetEntityDefinition(relationship.DestinationID);
                if (relationship.OriginID == definition.ID && destination != null && !definitions.Contains(destination))
                    definitions.Add(destination);
            }
            return definitions;
        }

        /// <summary>
        /// Reads a project document.
        /// </summary>
        public static Project Load(Stream stream)
        {
            var project = (Project)_serializer.Deserialize(stream);
            project.Bind();
            return project;
        }

        public static void Save(Project project, Stream stream)
        {
            _serializer.Serialize(stream, project);
        }

        internal void Bind()
        {
            foreach (Job job in Jobs)
                job.Project = this;
            foreach (EntityDefinition definition in EntityDefinitions)
                definition.ResolveSteps();
        }
    }
}
