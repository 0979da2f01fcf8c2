/*
 * Exercises the data model against a DataManager rooted in a fresh temporary folder. A project
 * built by CreateProject is stored, entities and relationships are written through its job, and a
 * second DataManager opened on the same folder reads everything back for comparison. Most tests
 * follow that store, reopen and compare order, so any value asserted on the reread side had to
 * survive the folder round trip and not only live in memory. Standalone checks cover range and
 * coded-value domains, entity status changes and usage expressions. Dispose deletes the folder
 * after each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brimeto.MGISSDK.Data.Common;
using Brimeto.MGISSDK.Data.Field;
using Brimeto.MGISSDK.Data.FieldActions;
using Brimeto.MGISSDK.Geometries;
using Brimeto.MGISSDK.Positions;
using Brimeto.MGISSDK.Utilities;
using Xunit;

namespace Brimeto.MGISSDK.Tests
{
    public class DataModelTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder name from
        /// the GUID and never sees files written by another.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "DataModelTests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The recursive delete removes everything the DataManagers wrote, including the test
        /// photo; the Exists check covers the tests that never construct a DataManager and so never
        /// create the folder.
        /// </summary>
        public void Dispose()
        {
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        /// <summary>
        /// A form of poles: a name, a height with a range, a coded material, an inspection date and
        /// photos; a pole may have child poles. One page holds the steps, the height in a group.
        /// </summary>
        private static Project CreateProject()
        {
            var form = new EntityDefinition
            {
                ID = Guid.NewGuid(), Name = "Pole", ApplicationData = "Feature", GeometryType = GeometryType.Point,
                GeometryCollectionRequired = true, HorizontalRealTimeAccuracy = 0.3, SymbolColor = "#00FF00"
            };
            // The order of these Add calls fixes the attribute indices the first test reads back:
            // 0 PoleName, 1 Height, 2 Material, 3 Inspected, 4 Photos.
            form.Attributes.Add(new AttributeDefinition { Name = "PoleName", AliasName = "Name", EditType = AttributeType.String, StorageType = AttributeType.String, EditLength = 20 });
            // Height is a required edit limited to 1.0 through 30.0, and the round-trip test
            // checks both the use and the upper bound after reading.
            form.Attributes.Add(new AttributeDefinition
            {
                Name = "Height", AliasName = "Height", EditType = AttributeType.Double, StorageType = AttributeType.Double, EditScale = 2,
                EditUse = AttributeUse.RequiredEdit, EditDomain = new RangeDomain { MinValue = 1.0, MaxValue = 30.0 }
            });
            // Codes 1 and 2 map to descriptions; the read-back test looks up 2 and expects Steel.
            var materials = new CodedValueDomain();
            materials.CodedValues.Add(new CodedValue { Value = 1, Description = "Wood" });
            materials.CodedValues.Add(new CodedValue { Value = 2, Description = "Steel" });
            form.Attributes.Add(new AttributeDefinition { Name = "Material", AliasName = "Material", EditType = AttributeType.Integer, StorageType = AttributeType.Integer, EditDomain = materials });
            // Edited as a date but stored as DateTime; the round trip expects the full time of day
            // back, not just the day.
            form.Attributes.Add(new AttributeDefinition { Name = "Inspected", AliasName = "Inspected", EditType = AttributeType.Date, StorageType = AttributeType.DateTime });
            // IsList makes the value a List<object>, which the tests assign and cast back.
            form.Attributes.Add(new AttributeDefinition { Name = "Photos", AliasName = "Photos", EditType = AttributeType.Blob, StorageType = AttributeType.Blob, IsList = true });

            // Origin and destination are the same form and both keys are PoleName, so one pole can
            // relate to another; the first test attaches the child through this definition.
            var relationship = new RelationshipDefinition { ID = Guid.NewGuid(), OriginID = form.ID, DestinationID = form.ID, OriginKeyAttributeName = "PoleName", OriginForeignKeyAttributeName = "PoleName" };
            // The group becomes step index 2 of the page, with the Height measurement as its only
            // step.
            var group = new GroupStepDefinition { Name = "Size" };
            group.Steps.Add(new MeasurementAttributeStepDefinition { Name = "Height", AttributeName = "Height", MeasurementType = MeasurementType.Distance, DistanceUnits = DistanceUnits.Meters });
            var page = new FieldActionView { Name = "Pole", ViewType = FieldActionView.FieldActionViewType.Page };
            page.Steps.Add(new AttributeStepDefinition { Name = "PoleName", AttributeName = "PoleName" });
            // The usage expression reads PoleName, which links the PoleName step to this one once
            // VerifyAndSetExpressions runs; a null name gives Hidden, any other gives EditOnly.
            page.Steps.Add(new AttributeStepDefinition { Name = "Material", AttributeName = "Material", UsageExpression = new FieldActionExpression { Text = "PoleName == null ? \"Hidden\" : \"EditOnly\"" } });
            page.Steps.Add(group);
            page.Steps.Add(new AttributeStepDefinition { Name = "Inspected", AttributeName = "Inspected", AutoFieldType = AutoFieldType.CreatedDateTimeLocal });
            // The relationship step refers to its definition by ID only, and the read-back test
            // compares that ID.
            page.Steps.Add(new RelationshipStepDefinition { Name = "Children", RelationshipDefinitionID = relationship.ID });
            var fieldAction = new FieldActionDefinition { ActionType = FieldActionType.Administrator };
            fieldAction.Views.Add(page);
            form.FieldActionDefinitions.Add(fieldAction);

            var project = new Project { ID = Guid.NewGuid(), Name = "Poles", Description = "Poles along the road" };
            project.EntityDefinitions.Add(form);
            project.RelationshipDefinitions.Add(relationship);
            // The only job added here; the stored project also carries a default job whose ID is
            // the project's ID, which is why AssignedJob filters on IsDefaultJob.
            project.Jobs.Add(new Job { ID = Guid.NewGuid(), Name = "North", Notes = "From the bridge on", CompletionStatus = CompletionStatus.Downloaded });
            return project;
        }

        /// <summary>
        /// Single throws unless exactly one non-default job exists, so a test fails at once if job
        /// handling adds or loses one.
        /// </summary>
        private static Job AssignedJob(Project project)
        {
            return project.Jobs.Single(j => !j.IsDefaultJob);
        }

        /// <summary>
        /// Stores a pole with every attribute type, a point geometry and accuracy, plus a child
        /// with a line geometry linked through the relationship, then checks each through a second
        /// DataManager. The Assert.Same checks show that reading links references to the loaded
        /// objects: the form of an entity, the attribute of a step, the definition of a
        /// relationship and the entities at both ends.
        /// </summary>
        [Fact]
        public void ProjectWithFormJobAndRelatedFeaturesIsReadBackFromTheFolder()
        {
            var dataManager = new DataManager(_folder);
            Project project = CreateProject();
            dataManager.StoreProject(project);
            Job job = AssignedJob(project);
            EntityDefinition form = project.EntityDefinitions[0];
            var inspected = new DateTime(2024, 5, 17, 10, 30, 0);

            // CreateNewEntity builds the entity from the form; nothing reaches the folder until
            // StoreEntity.
            Entity pole = job.CreateNewEntity(form);
            pole.AttributeSet.GetAttribute("PoleName").Value = "P1";
            pole.AttributeSet.GetAttribute("Height").Value = 12.25;
            pole.AttributeSet.GetAttribute("Material").Value = 2;
            pole.AttributeSet.GetAttribute("Inspected").Value = inspected;
            // Photos is a list attribute, so its value is a list; here the entries are plain
            // strings, not binary objects from the handler.
            pole.AttributeSet.GetAttribute("Photos").Value = new List<object> { "a1", "a2" };
            pole.Geometry = new PointGeometry(new Coordinate(0.2866, 0.8398, 201.5));
            pole.EstimatedAccuracy = new EstimatedAccuracy { AverageHorizontal = 0.12, WorstHorizontal = 0.2 };
            job.StoreEntity(pole);

            Entity child = job.CreateNewEntity(form);
            child.AttributeSet.GetAttribute("PoleName").Value = "P1a";
            var line = new LineGeometry();
            line.SetCoordinates(new List<Coordinate> { new Coordinate(0.2866, 0.8398), new Coordinate(0.2867, 0.8399) });
            child.Geometry = line;
            // The pole is the origin and the child the destination; after reading, the pole is
            // expected among the child's origin-related entities and the child among the pole's
            // destination-related ones.
            var relationship = new Relationship(dataManager, job, project.RelationshipDefinitions[0]) { Origin = pole, Destination = child };
            job.AddRelationship(relationship);
            job.StoreEntity(child);

            // A second DataManager on the same folder, so the asserts below check what was written
            // rather than the objects built above.
            var reread = new DataManager(_folder);

            Project readProject = Assert.Single(reread.Projects);
            Assert.Equal(project.ID, readProject.ID);
            Assert.Equal("Poles along the road", readProject.Description);
            // Two jobs: the North job plus a default job whose ID equals the project ID.
            Assert.Equal(2, readProject.Jobs.Count);
            Assert.True(readProject.Jobs.Single(j => j.IsDefaultJob).ID == project.ID);
            Job readJob = AssignedJob(readProject);
            Assert.Equal("From the bridge on", readJob.Notes);

            EntityDefinition readForm = readProject.GetEntityDefinition(form.ID);
            Assert.Equal(0.3, readForm.HorizontalRealTimeAccuracy);
            // Index 1 is Height and index 2 Material, following the order of the Add calls in
            // CreateProject.
            Assert.Equal(AttributeUse.RequiredEdit, readForm.Attributes[1].EditUse);
            Assert.Equal(30.0, ((RangeDomain)readForm.Attributes[1].EditDomain).MaxValue);
            Assert.Equal("Steel", ((CodedValueDomain)readForm.Attributes[2].EditDomain).GetDescription(2));
            FieldActionView readPage = readForm.GetFieldActionDefinitions(false)[0].Views[0];
            // Steps[2] is the Size group, Steps[3] Inspected and Steps[4] Children, in the order
            // they were added to the page.
            var readGroup = (GroupStepDefinition)readPage.Steps[2];
            var height = (MeasurementAttributeStepDefinition)readGroup.Steps[0];
            // The same instance, not an equal copy: the measurement step is linked to the form's
            // loaded Height attribute.
            Assert.Same(readForm.Attributes[1], height.AttributeDefinition);
            Assert.Equal(AutoFieldType.CreatedDateTimeLocal, ((AttributeStepDefinition)readPage.Steps[3]).AutoFieldType);
            Assert.Equal(project.RelationshipDefinitions[0].ID, ((RelationshipStepDefinition)readPage.Steps[4]).RelationshipDefinitionID);

            Entity readPole = readJob.GetEntity(pole.ID);
            Assert.Same(readForm, readPole.Definition);
            Assert.Equal("P1", readPole.AttributeSet.GetAttribute("PoleName").Value);
            Assert.Equal(12.25, readPole.AttributeSet.GetAttribute("Height").Value);
            Assert.Equal(2, readPole.AttributeSet.GetAttribute("Material").Value);
            Assert.Equal(inspected, readPole.AttributeSet.GetAttribute("Inspected").Value);
            Assert.Equal(new object[] { "a1", "a2" }, (List<object>)readPole.AttributeSet.GetAttribute("Photos").Value);
            Assert.Equal(new Coordinate(0.2866, 0.8398, 201.5), ((PointGeometry)readPole.Geometry).Coordinate);
            Assert.Equal(0.2, readPole.EstimatedAccuracy.WorstHorizontal);

            Entity readChild = readJob.GetEntity(child.ID);
            // The child never set Height, and GetSafeValue gives null for it.
            Assert.Null(readChild.AttributeSet.GetAttribute("Height").GetSafeValue());
            Assert.Equal(line.GetCoordinates(), readChild.Geometry.GetCoordinates());
            Assert.Same(readPole, Assert.Single(readChild.GetOriginRelatedEntities()));
            Assert.Same(readChild, Assert.Single(readPole.GetDestinationRelatedEntities()));
            // Looked up by the original pole's ID, since IDs survive the round trip while the
            // objects themselves do not.
            Relationship readRelationship = Assert.Single(readJob.GetRelatedOriginsForEntity(pole.ID));
            Assert.Same(readProject.RelationshipDefinitions[0], readRelationship.RelationshipDefinition);
            Assert.Same(readChild, readRelationship.Destination);
        }

        /// <summary>
        /// A copy of the project made by Save and Load is renamed and stored under the same ID. The
        /// test expects it to replace the stored project, to become CurrentProject with its job as
        /// CurrentJob, and to keep the entity already stored in that job.
        /// </summary>
        [Fact]
        public void NewStateOfAProjectFromTheServerKeepsItsEntitiesAndTheOpenJob()
        {
            var dataManager = new DataManager(_folder);
            Project project = CreateProject();
            dataManager.StoreProject(project);
            Job job = AssignedJob(project);
            Entity pole = job.CreateNewEntity(project.EntityDefinitions[0]);
            job.StoreEntity(pole);
            // Opening the job sets the current state that the replacement has to carry over to the
            // new objects.
            dataManager.OpenJob(job);

            var document = new MemoryStream();
            Project.Save(project, document);
            // Rewind the stream after Save so Load reads the written document from its start.
            document.Position = 0;
            Project fromServer = Project.Load(document);
            fromServer.Name = "Poles 2";
            dataManager.StoreProject(fromServer);

            Assert.Same(fromServer, Assert.Single(dataManager.Projects));
            Assert.Same(fromServer, dataManager.CurrentProject);
            Assert.Same(AssignedJob(fromServer), dataManager.CurrentJob);
            // The entity stored before the replacement is still found in the new current job.
            Assert.Equal(pole.ID, Assert.Single(dataManager.CurrentJob.Entities).ID);
            // A fresh DataManager sees the new name, so the replacement was written to the folder.
            Assert.Equal("Poles 2", new DataManager(_folder).Projects[0].Name);
        }

        [Fact]
        public void RemovedProjectIsGoneFromTheFolder()
        {
            var dataManager = new DataManager(_folder);
            Project project = CreateProject();
            dataManager.StoreProject(project);
            // Opened first so the test also covers clearing CurrentProject when the open project
            // is removed.
            dataManager.OpenProject(project);

            dataManager.RemoveProject(project);

            Assert.Null(dataManager.CurrentProject);
            Assert.Empty(dataManager.Projects);
            Assert.Empty(new DataManager(_folder).Projects);
        }

        [Fact]
        public void DownloadedMapCacheIsKeptInEveryProjectThatHoldsIt()
        {
            var dataManager = new DataManager(_folder);
            Project first = CreateProject();
            Project second = CreateProject();
            // Both projects hold an entry with the same GlobalId and details; GetMapCaches is
            // expected to return them as one.
            first.MapCaches.Add(new MapCache { GlobalId = "m1", Name = "Town", FileName = "town.zip", FileSize = 2048 });
            second.MapCaches.Add(new MapCache { GlobalId = "m1", Name = "Town", FileName = "town.zip", FileSize = 2048 });
            dataManager.StoreProject(first);
            dataManager.StoreProject(second);

            MapCache mapCache = Assert.Single(MapCache.GetMapCaches(dataManager));
            mapCache.LocalFileName = "/maps/town.gpkg";
            mapCache.Downloaded = true;
            // One update on that single cache is expected to reach every project holding it, as
            // the check over the reread projects shows.
            mapCache.UpdateInDatabase(dataManager);

            var reread = new DataManager(_folder);
            Assert.Equal(2, reread.Projects.Count);
            Assert.All(reread.Projects, p => Assert.True(p.MapCaches[0].Downloaded && p.MapCaches[0].LocalFileName == "/maps/town.gpkg"));
        }

        [Fact]
        public void FieldSystemConfigurationIsStoredAndReadBackByID()
        {
            var dataManager = new DataManager(_folder);
            var configuration = new FieldSystemConfiguration { ID = Guid.NewGuid(), Name = "VRS" };
            configuration.Settings.RealtimeConfiguration.SourceChoice1 = RtcRealtimeSourceType.ExternalInternet;
            configuration.Settings.RealtimeConfiguration.SourceChoice2 = RtcRealtimeSourceType.Sbas;
            configuration.Settings.RealtimeConfiguration.ExternalInternetConfiguration.ServerType = RtcInternetServerType.Ntrip;
            // UserID is changed after this first store; Store on the configuration itself then
            // saves it again, and the read-back expects the new UserID.
            dataManager.StoreFieldSystemConfiguration(configuration);
            configuration.Settings.RealtimeConfiguration.ExternalInternetConfiguration.UserID = "surveyor";
            Assert.True(configuration.Store());

            // Read by ID through a fresh DataManager, so every value below came from the folder.
            FieldSystemConfiguration read = FieldSystemConfiguration.GetFieldConfigurationByID(new DataManager(_folder), configuration.ID);

            Assert.Equal("VRS", read.Name);
            Assert.Equal(RtcRealtimeSourceType.ExternalCorrections, read.Settings.RealtimeConfiguration.SourceChoice1);
            Assert.Equal(RtcRealtimeSourceType.SBAS, read.Settings.RealtimeConfiguration.SourceChoice2);
            Assert.Equal(RtcInternetServerType.NTRIPClient, read.Settings.RealtimeConfiguration.ExternalInternetConfiguration.ServerType);
            Assert.Equal("surveyor", read.Settings.RealtimeConfiguration.ExternalInternetConfiguration.UserID);
        }

        [Fact]
        public void RangeAndCodedValueDomainsTellValuesInFromValuesOut()
        {
            var range = new RangeDomain { MinValue = 1.0, MaxValue = 30.0 };
            string error;

            // 12.5 is passed as text in the current culture's format. 30 is accepted, so MaxValue
            // is inclusive; 31 is rejected with an error that names 30; text that is not a number
            // is rejected.
            Assert.True(range.IsValid(12.5.ToString(System.Globalization.CultureInfo.CurrentCulture), out error));
            Assert.True(range.IsValid("30", out error));
            Assert.False(range.IsValid("31", out error));
            Assert.Contains("30", error);
            Assert.False(range.IsValid("tall", out error));

            // The same domain type bounds DateTime values, here passed as objects rather than
            // text.
            var dates = new RangeDomain { MinValue = new DateTime(2024, 1, 1), MaxValue = new DateTime(2024, 12, 31) };
            Assert.True(dates.IsValid(new DateTime(2024, 6, 1), out error));
            Assert.False(dates.IsValid(new DateTime(2025, 1, 1), out error));

            var materials = new CodedValueDomain();
            materials.CodedValues.Add(new CodedValue { Value = 1, Description = "Wood" });
            materials.CodedValues.Add(new CodedValue { Value = 2, Description = "Steel" });
            Assert.Equal("Wood", materials.GetDescription(1));
            // A code that is not in the list gives null rather than throwing.
            Assert.Null(materials.GetDescription(3));
        }

        [Fact]
        public void EntityStatusFollowsEditStoreAndSynchronization()
        {
            var dataManager = new DataManager(_folder);
            Project project = CreateProject();
            dataManager.StoreProject(project);
            Job job = AssignedJob(project);

            // The new entity is not counted in the job until it is stored.
            Entity pole = job.CreateNewEntity(project.EntityDefinitions[0]);
            pole.AttributeSet.GetAttribute("PoleName").Value = "P1";
            Assert.True(pole.IsNew);
            Assert.Equal(WorkStatus.New, pole.WorkStatus);
            Assert.Equal(0, job.GetEntityCount());

            // Storing clears IsNew and gives Stored and Original, still not synchronized.
            job.StoreEntity(pole);
            Assert.False(pole.IsNew);
            Assert.Equal(WorkStatus.Stored, pole.WorkStatus);
            Assert.Equal(UpdateStatus.Original, pole.UpdateStatus);
            Assert.False(pole.Synchronized);

            job.StoreSynchronizedEntity(pole);
            Assert.True(pole.Synchronized);
            // An attribute change after synchronization puts WorkStatus back to Edited.
            pole.AttributeSet.GetAttribute("Height").Value = 8.0;
            Assert.Equal(WorkStatus.Edited, pole.WorkStatus);

            // A second store of the same entity gives Updated and clears Synchronized.
            job.StoreEntity(pole);
            Assert.Equal(WorkStatus.Stored, pole.WorkStatus);
            Assert.Equal(UpdateStatus.Updated, pole.UpdateStatus);
            Assert.False(pole.Synchronized);

            job.StoreSynchronizedEntity(pole);
            // Read back from the folder: the synchronized flag and both statuses were persisted,
            // not only held on the object.
            Entity read = AssignedJob(new DataManager(_folder).Projects[0]).GetEntity(pole.ID);
            Assert.True(read.Synchronized);
            Assert.Equal(WorkStatus.Stored, read.WorkStatus);
            Assert.Equal(UpdateStatus.Updated, read.UpdateStatus);
        }

        [Fact]
        public void PhotoStoredForAnEntityIsFoundAgain()
        {
            var dataManager = new DataManager(_folder);
            Project project = CreateProject();
            dataManager.StoreProject(project);
            Job job = AssignedJob(project);
            string photo = Path.Combine(_folder, "IMG00001.jpg");
            // Writes a small file whose bytes are compared after reading.
            File.WriteAllBytes(photo, new byte[] { 0xFF, 0xD8, 1, 2, 3 });

            Entity pole = job.CreateNewEntity(project.EntityDefinitions[0]);
            // AddNewBinaryObject takes the job and session IDs as strings plus the file path, and
            // returns the value kept in the Photos list.
            object value = dataManager.BinaryObjectHandler.AddNewBinaryObject(job.ID.ToString(), job.CurrentSession.ID.ToString(), photo);
            pole.AttributeSet.GetAttribute("Photos").Value = new List<object> { value };
            job.StoreEntity(pole);

            var reread = new DataManager(_folder);
            object readValue = ((List<object>)AssignedJob(reread.Projects[0]).GetEntity(pole.ID).AttributeSet.GetAttribute("Photos").Value)[0];
            // GetFileName turns the stored value back into a path. The test expects it under the
            // handler's Folder with the same bytes, and null for an unknown value.
            string file = reread.BinaryObjectHandler.GetFileName(readValue);

            Assert.StartsWith(reread.BinaryObjectHandler.Folder, file);
            Assert.Equal(new byte[] { 0xFF, 0xD8, 1, 2, 3 }, File.ReadAllBytes(file));
            Assert.Null(reread.BinaryObjectHandler.GetFileName("no such object"));
        }

        [Fact]
        public void UsageRulesAreLinkedToTheStepsTheyRead()
        {
            // No DataManager is involved: the expressions are checked on the in-memory form only.
            FieldActionDefinition fieldAction = CreateProject().EntityDefinitions[0].GetFieldActionDefinitions(false)[0];
            string error;

            // This call sets the expression trees and fills the dependency lists checked below.
            Assert.True(fieldAction.VerifyAndSetExpressions(out error));

            List<StepDefinition> steps = fieldAction.Views[0].Steps;
            // The dependency is recorded on the step that is read: PoleName lists Material, whose
            // expression reads it, and Material lists nothing.
            Assert.Same(steps[1], Assert.Single(steps[0].UsageExpressionDependencies));
            Assert.Empty(steps[1].UsageExpressionDependencies);
            // Evaluate gets the PoleName value P1, which is not null, so the result is EditOnly.
            Assert.Equal("EditOnly", steps[1].UsageExpression.Tree.Evaluate(new object[] { "P1" }));
        }
    }
}
