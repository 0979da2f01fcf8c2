using System;
using System.Collections.Generic;
using System.IO;
using Brimeto.MGISSDK.Data.Common;

namespace Brimeto.MGISSDK.Data.Field
{
    /// <summary>
    /// The field data on the device, kept in the data folder handed in:
    /// Projects/&lt;id&gt;/Project.xml (a project with its forms and jobs),
    /// Projects/&lt;id&gt;/Entities/&lt;id&gt;.xml (each entity of its jobs),
    /// FieldSystemConfigurations/&lt;id&gt;.xml and BinaryObjects/ (photos and signatures).
    /// It also holds the project and job the user works in.
    /// </summary>
    public class DataManager
    {
        private readonly string _projectsFolder;
        private readonly string _configurationsFolder;

        /// <summary>
        /// Reads every project, entity and configuration kept in the folder.
        /// </summary>
        public DataManager(string dataFolder)
        {
            _projectsFolder = Path.Combine(dataFolder, "Projects");
            _configurationsFolder = Path.Combine(dataFolder, "FieldSystemConfigurations");
            Directory.CreateDirectory(_projectsFolder);
            Directory.CreateDirectory(_configurationsFolder);
            BinaryObjectHandler = new BinaryObjectHandler(Path.Combine(dataFolder, "BinaryObjects"));
            CoordinateSystemHandler = new CoordinateSystemHandler();
            Projects = new List<Project>();
            FieldSystemConfigurations = new List<FieldSystemConfiguration>();

            foreach (string file in Directory.GetFiles(_configurationsFolder, "*.xml"))
            {
                FieldSystemConfiguration configuration;
                using (FileStream stream = File.OpenRead(file))
                    configuration = FieldSystemConfiguration.Load(stream);
                configuration.DataManager = this;
                FieldSystemConfigurations.Add(configuration);
            }
            foreach (string folder in Directory.GetDirectories(_projectsFolder))
            {
                string file = Path.Combine(folder, "Project.xml");
                if (!File.Exists(file))
                    continue;
                Project project;
                using (FileStream stream = File.OpenRead(file))
                    project = Project.Load(stream);
                project.DataManager = this;
                LoadEntities(project);
                Projects.Add(project);
            }
        }

        public List<Project> Projects { get; private set; }

        public Project CurrentProject { get; private set; }

        public Job CurrentJob { get; private set; }

        public BinaryObjectHandler BinaryObjectHandler { get; private set; }

        public CoordinateSystemHandler CoordinateSystemHandler { get; private set; }

        internal List<FieldSystemConfiguration> FieldSystemConfigurations { get; private set; }

        /// <summary>
        /// Makes the project current, with no job open.
        /// </summary>
        public void OpenProject(Project project)
        {
            CurrentProject = project;
            CurrentJob = null;
        }

        /// <summary>
        /// Makes the job, and its project, current.
        /// </summary>
        public void OpenJob(Job job)
        {
            CurrentProject = job.Project;
            CurrentJob = job;
        }

        public void CloseProject()
        {
            CurrentProject = null;
            CurrentJob = null;
        }

        /// <summary>
        /// Keeps a project (a new one, or a new state of one on the device, which replaces it):
        /// gives it its default job when it has none, writes it, and joins the stored entities to
        /// the jobs of a project object new to the device. A current project or job that is replaced is replaced as current too.
        /// </summary>
        public void StoreProject(Project project)
        {
            if (!project.Jobs.Exists(j => j.IsDefaultJob))
                project.Jobs.Insert(0, new Job { ID = project.ID, Name = project.Name, IsDefaultJob = true });
            project.Bind();
            project.DataManager = this;
            WriteProject(project);
            int index = Projects.FindIndex(p => p.ID == project.ID);
            if (index >= 0 && Projects[index] == project)
                return;
            LoadEntities(project);
            if (index < 0)
            {
                Projects.Add(project);
                return;
            }
            Projects[index] = project;
            if (CurrentProject != null && CurrentProject.ID == project.ID)
            {
                Guid? currentJobId = CurrentJob == null ? (Guid?)null : CurrentJob.ID;
                OpenProject(project);
                Job job = project.Jobs.Find(j => j.ID == currentJobId);
                if (job != null)
                    OpenJob(job);
            }
        }

        /// <summary>
        /// Deletes a project with its entities from the device.
        /// </summary>
        public void RemoveProject(Project project)
        {
            Projects.Remove(project);
            if (CurrentProject == project)
                CloseProject();
            string folder = Path.Combine(_projectsFolder, project.ID.ToString());
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        /// <summary>
        /// Keeps a field system configuration (a new one, or a new state of one) on the device.
        /// </summary>
        public void StoreFieldSystemConfiguration(FieldSystemConfiguration configuration)
        {
            configuration.DataManager = this;
            using (FileStream stream = File.Create(Path.Combine(_configurationsFolder, configuration.ID + ".xml")))
                FieldSystemConfiguration.Save(configuration, stream);
            int index = FieldSystemConfigurations.FindIndex(c => c.ID == configuration.ID);
            if (index < 0)
                FieldSystemConfigurations.Add(configuration);
            else
                FieldSystemConfigurations[index] = configuration;
        }

        internal void WriteProject(Project project)
        {
            string folder = Path.Combine(_projectsFolder, project.ID.ToString());
            Directory.CreateDirectory(folder);
            using (FileStream stream = File.Create(Path.Combine(folder, "Project.xml")))
                Project.Save(project, stream);
        }

        internal void WriteEntity(Project project, Entity entity)
        {
            string folder = Path.Combine(_projectsFolder, project.ID.ToString(), "Entities");
            Directory.CreateDirectory(folder);
            using (FileStream stream = File.Create(Path.Combine(folder, entity.ID + ".xml")))
                Entity.Save(entity, stream);
        }

        private void LoadEntities(Project project)
        {
            string folder = Path.Combine(_projectsFolder, project.ID.ToString(), "Entities");
            if (!Directory.Exists(folder))
                return;
            foreach (string file in Directory.GetFiles(folder, "*.xml"))
            {
                Entity entity;
                using (FileStream stream = File.OpenRead(file))
                    entity = Entity.Load(stream);
                Job job = project.Jobs.Find(j => j.ID == entity.JobID);
                if (job != null)
                    job.Attach(entity);
            }
        }
    }
}
