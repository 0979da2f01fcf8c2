/*
 * Drives the field app end to end against a local server: tests sign in, pick the "Street Trees"
 * project, open forms through the view models, fill elements, validate, save, and then wait for
 * the sync before reading stored entities or the XML the server wrote. OpenNewTreeSurvey and
 * OpenNewTreeSurveyWithAPhoto hand back the current FormViewModel, SaveTreeSurvey checks, saves
 * and blocks in WaitUntilSent, and most tests chain these. The host held in _host keeps one
 * current project and job, so each test selects them before creating features. The last tests
 * build definitions, entities and handlers directly to check the rule evaluator, auto-fields and
 * thumbnails on their own.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Brimeto.MGISSDK.Data.Common;
using Brimeto.MGISSDK.Data.Field;
using Brimeto.MGISSDK.Data.FieldActions;
using Brimeto.OBVANEX.DataExchange;
using Brimeto.OBVANEX.Elements;
using Brimeto.OBVANEX.FieldApp.Common;
using Brimeto.OBVANEX.Resources;
using FieldApp;
using GalaSoft.MvvmLight.Ioc;
using Xunit;

namespace Brimeto.OBVANEX.FieldApp.Tests
{
    /// <summary>
    /// The forms of the field app, as its start joins them, on the stand-in's "Street Trees"
    /// project: the "Tree survey" form (range, coded values, date, yes/no with a rule, photo,
    /// signature, auto-fields) and its inspections.
    /// </summary>
    public partial class FieldAppTests
    {
        /// <summary>
        /// Job ID matched against the project's Jobs with Single, so the tests that open this job
        /// throw if the synced project lacks it.
        /// </summary>
        private static readonly Guid SurveyJob = new Guid("6f1f7a2e-0201-4c5e-9a10-000000000002");

        /// <summary>
        /// Signs in as Advanced and selects the project, then asks for a new feature without a
        /// definition so the type list appears; the assert on it requires exactly "Tree" and "Tree
        /// survey", in that order, among the entries with IsFeature.
        /// </summary>
        private FormViewModel OpenNewTreeSurvey()
        {
            // The project list is only filled after the sign-in's sync, so this must come before
            // selecting "Street Trees".
            SignInAndSync(Advanced, "advanced-pass");
            ViewModel<ProjectListViewModel>().ItemSelected.Execute("Street Trees");
            // With no definition ID the controller shows the type list first, hence the view check
            // that follows.
            ApplicationController.Instance.CreateNewFeature();
            Assert.Equal("FeatureTypesListView", View);
            var types = ViewModel<FeatureTypesListViewModel>();
            Assert.Equal(new[] { "Tree", "Tree survey" }, types.FeatureTypesList.Where(t => t.IsFeature).Select(t => t.Name));
            types.ItemSelectedCommand.Execute(types.FeatureTypesList.Single(t => t.Name == "Tree survey"));
            Assert.Equal("FormView", View);
            return ViewModel<FormViewModel>();
        }

        /// <summary>
        /// Waits until the sync has sent the features and ended its pass, so the job's lists are
        /// not read while the sync stores into them.
        /// </summary>
        private void WaitUntilSent(params Entity[] entities)
        {
            // All over an empty array is true, so with no entities this waits only until the sync
            // is idle.
            WaitFor(() => entities.All(e => e.Synchronized) && !ApplicationController.Instance.SyncManager.SyncStatus.SyncIsActive);
        }

        /// <summary>
        /// The rule on "Reason" hides it until "Protected" is true, then shows it and makes it
        /// required; the element is fetched once and read again after the change.
        /// </summary>
        [Fact]
        public void Forms_NewFeature_FillsAutoFields_FollowsItsRule_RefusesBadValues_SaveStoresCancelDrops()
        {
            FormViewModel form = OpenNewTreeSurvey();
            Job job = ApplicationController.Instance.DataManager.CurrentJob;
            // Count taken before saving so the test can check that exactly one entity is added and
            // that a cancelled form adds none.
            int stored = job.GetEntityCount();
            Element reason = form.GetElement("Reason");
            Assert.False(reason.Visible);
            // Auto-fields are filled as the form opens: a date for "Recorded", the signed-in user
            // for "Surveyor" and " cm" as the hint of "Accuracy".
            Assert.NotNull(((DateTimeElement)form.GetElement("Recorded")).DateTimeValue);
            Assert.Equal(Advanced, ((EntryElement)form.GetElement("Surveyor")).StringValue);
            Assert.Equal(" cm", ((EntryElement)form.GetElement("Accuracy")).Hint);

            // Setting the value re-evaluates the rule at once, so the element fetched earlier
            // already reports visible and required.
            form.GetElement("Protected").Value = true;
            Assert.True(reason.Visible);
            Assert.True(reason.Required);
            ((EntryElement)form.GetElement("Name")).StringValue = "T-7";
            ((EntryElement)form.GetElement("Height")).StringValue = "60";
            ((EntryElement)form.GetElement("Stems")).StringValue = "3x";
            var errors = new List<string>();
            // "60" lies outside 0 to 50, "Reason" is empty while required and "3x" is not a
            // number; the check returns false and appends one message for each, in this exact
            // order.
            Assert.False(form.ValidateElementValues(errors));
            Assert.Equal(new[] { "Compound error: Height, must be between 0 and 50", "Value is required: Reason", "Not a valid number: Stems" }, errors);

            ((EntryElement)form.GetElement("Height")).StringValue = "12.5";
            ((EntryElement)form.GetElement("Stems")).StringValue = "3";
            ((EntryElement)reason).StringValue = "Listed";
            form.GetElement("Species").Value = "OAK";
            errors.Clear();
            // Passing the joined errors as the message shows why the check failed if it does.
            Assert.True(form.ValidateElementValues(errors), string.Join("; ", errors));
            form.Save();
            form.Close();
            Entity entity = form.Entity;
            // Reading the attributes before the sync has ended could race with it storing into the
            // job.
            WaitUntilSent(entity);
            // The stored value is compared as an object to a boxed 12.5, so the text "12.5" must
            // have been turned into a double.
            Assert.Equal(12.5, entity.AttributeSet.GetAttribute("Height").Value);
            Assert.Equal("OAK", entity.AttributeSet.GetAttribute("Species").Value);
            Assert.Equal(true, entity.AttributeSet.GetAttribute("Protected").Value);
            Assert.Equal(WorkStatus.Stored, entity.WorkStatus);
            Assert.Equal(stored + 1, job.GetEntityCount());

            // With a definition ID the form opens directly, skipping the type list.
            ApplicationController.Instance.CreateNewFeature(entity.DefinitionID);
            form = ViewModel<FormViewModel>();
            ((EntryElement)form.GetElement("Name")).StringValue = "T-8";
            // Cancel then Close drops the new feature, so the count stays at stored + 1.
            form.Cancel();
            form.Close();
            Assert.Equal(stored + 1, job.GetEntityCount());
        }
    
        /// <summary>
        /// Fills, checks and saves the form; closed unless the save opened the inspection list.
        /// </summary>
        private Entity SaveTreeSurvey(FormViewModel form, string name, string height)
        {
            ((EntryElement)form.GetElement("Name")).StringValue = name;
            ((EntryElement)form.GetElement("Height")).StringValue = height;
            // A failed check fails the test with its messages rather than saving an invalid
            // feature.
            var errors = new List<string>();
            Assert.True(form.ValidateElementValues(errors), string.Join("; ", errors));
            form.Save();
            // For the inspector the save goes on to the inspection list, and Close is only called
            // while the form is still the shown view.
            if (View == "FormView")
                form.Close();
            WaitUntilSent(form.Entity);
            return form.Entity;
        }

        /// <summary>
        /// Auto-field values must reach both the stored attributes and the XML the server writes
        /// for the entity.
        /// </summary>
        [Fact]
        public void Forms_AutoFieldValues_AreStoredAndSent()
        {
            Entity entity = SaveTreeSurvey(OpenNewTreeSurvey(), "T-13", "7");
            Assert.Equal(Advanced, entity.AttributeSet.GetAttribute("Surveyor").Value);
            Assert.IsType<DateTime>(entity.AttributeSet.GetAttribute("Recorded").Value);
            // The server keeps each entity as projects/<project ID>/Entities/<entity ID>.xml under
            // its data folder; the file only has to contain the user name.
            string sent = Path.Combine(_serverData, "projects", ApplicationController.Instance.DataManager.CurrentProject.ID.ToString(), "Entities", entity.ID + ".xml");
            Assert.Contains(Advanced, File.ReadAllText(sent));
        }

        [Fact]
        public void Forms_FeatureList_SearchFilterSort_InspectionStoredChangesTheStatus_SyncSendsIt()
        {
            SaveTreeSurvey(OpenNewTreeSurvey(), "T-10", "3");
            // The first recent definition is reused to open the second form directly.
            ApplicationController.Instance.CreateNewFeature(ApplicationController.Instance.GetRecentEntityDefinitions()[0].ID);
            Entity second = SaveTreeSurvey(ViewModel<FormViewModel>(), "T-9", "4");

            ViewNavigator.ShowFeatureList();
            var list = ViewModel<FeatureListViewModel>();
            // T-9 must come before T-10, which plain character order would reverse, since '1'
            // sorts before '9'.
            list.SortOrder = FeatureSortOrder.Label1;
            Assert.Equal(new[] { "T-9", "T-10" }, list.FeatureList.Select(i => i.Label1));
            // Lower-case search strings still match "T-10", so the search ignores case; the empty
            // string afterwards clears it.
            list.SearchString = "t-10";
            Assert.Equal(new[] { "T-10" }, list.FeatureList.Select(i => i.Label1));
            list.SearchString = "t-9";
            Assert.Equal(new[] { "T-9" }, list.FeatureList.Select(i => i.Label1));
            list.SearchString = "";
            Assert.Equal(2, list.FeatureList.Count);

            // Builds a status filter with Updated always on and NotUpdated and Collected switched
            // by the flag; with false only updated features pass.
            Func<bool, OptionGroupList> statusOptions = all => new OptionGroupList
            {
                { OptionGroupType.Status, new List<Option> { new Option(OptionType.NotUpdated, "", Guid.Empty, all), new Option(OptionType.Updated, "", Guid.Empty, true), new Option(OptionType.Collected, "", Guid.Empty, all) } },
            };
            // Before any inspection no feature is updated, so the list is empty while its
            // "showing" text is still filled.
            list.UpdateFilter(statusOptions(false));
            Assert.Empty(list.FeatureList);
            Assert.NotEqual("", list.ShowingOfText);
            list.UpdateFilter(statusOptions(true));
            Assert.Equal(2, list.FeatureList.Count);

            // Editing an item opens the inspection list for that feature; its first entry reopens
            // the feature itself, read-only.
            list.EditItem(list.FeatureList.Single(i => i.Label1 == "T-9"));
            Assert.Equal("FIInspectionListView", View);
            var inspections = ViewModel<FIInspectionListViewModel>();
            inspections.ItemSelectedCommand.Execute(inspections.FeatureTypesList[0]);
            var readOnly = ViewModel<FormViewModel>();
            Assert.True(readOnly.IsReadOnly);
            Assert.Equal("T-9", ((EntryElement)readOnly.GetElement("Name")).StringValue);
            readOnly.Close();

            // A new inspection takes "TreeName" from the inspected feature's "Name".
            inspections.ItemSelectedCommand.Execute(inspections.FeatureTypesList.Single(t => t.Name == "Tree inspection"));
            var inspection = ViewModel<FormViewModel>();
            Assert.Equal("T-9", ((EntryElement)inspection.GetElement("TreeName")).StringValue);
            ((EntryElement)inspection.GetElement("Result")).StringValue = "Sound";
            inspection.Save();
            inspection.Close();
            WaitUntilSent(inspection.Entity);

            // Going back and showing the list again refreshes it; with only Updated let through,
            // T-9 alone remains now that it has an inspection.
            ViewNavigator.GoBack();
            ViewNavigator.ShowFeatureList();
            list.UpdateFilter(statusOptions(false));
            Assert.Equal(new[] { "T-9" }, list.FeatureList.Select(i => i.Label1));
            Assert.Equal(FeatureStatus.Updated, list.FeatureList[0].FeatureStatus);

            // The inspection is linked as the tree's only destination-related entity, and the
            // server copy must hold both its result and the tree's name.
            Entity sent = second.GetDestinationRelatedEntities().Single();
            string server = Path.Combine(_serverData, "projects", ApplicationController.Instance.DataManager.CurrentProject.ID.ToString(), "Entities");
            XDocument document = XDocument.Load(Path.Combine(server, sent.ID + ".xml"));
            Assert.Contains("Sound", document.ToString());
            Assert.Contains("T-9", document.ToString());
        }

        /// <summary>
        /// Saving moves the photo and signature into binary objects, stores their IDs as attribute
        /// values and gives the list item a 100 by 100 thumbnail.
        /// </summary>
        [Fact]
        public void Forms_PhotoAndSignature_AreStoredAsBinaryObjects_TheListShowsTheThumbnail()
        {
            FormViewModel form = OpenNewTreeSurvey();
            string photo = Path.Combine(_folder, "IMG00001.jpg");
            string signature = Path.Combine(_folder, "sig-00001.png");
            using (var image = new Bitmap(400, 300))
                image.Save(photo, ImageFormat.Jpeg);
            using (var image = new Bitmap(200, 80))
                image.Save(signature, ImageFormat.Png);
            ((ImageElement)form.GetElement("Photo")).Items.Add(new ImageElementItem(photo));
            ((SignatureElement)form.GetElement("Signature")).Item = new ImageElementItem(signature);
            Entity entity = SaveTreeSurvey(form, "T-11", "5");

            BinaryObjectHandler binaryObjects = ApplicationController.Instance.DataManager.BinaryObjectHandler;
            // The photo attribute holds a list of binary object IDs; the first is the added photo.
            object photoId = ((System.Collections.IList)entity.AttributeSet.GetAttribute("Photo").Value)[0];
            string stored = binaryObjects.GetFileName(photoId);
            Assert.True(File.Exists(stored));
            // After saving, the photo no longer exists at its original path, only under the
            // handler's file name.
            Assert.False(File.Exists(photo));
            // The signature attribute holds a single ID rather than a list.
            Assert.True(File.Exists(binaryObjects.GetFileName(entity.AttributeSet.GetAttribute("Signature").Value)));

            ViewNavigator.ShowFeatureList();
            FeatureListItem item = ViewModel<FeatureListViewModel>().FeatureList.Single(i => i.Label1 == "T-11");
            Assert.True(item.ShowThumbnail);
            using (var thumbnail = Image.FromFile(item.ImageFilename))
                Assert.Equal(new Size(100, 100), thumbnail.Size);
        }

        /// <summary>
        /// A new tree survey in the survey job (which every device of the user receives) with a
        /// 400×300 photo as the view adds it.
        /// </summary>
        private FormViewModel OpenNewTreeSurveyWithAPhoto()
        {
            SignInAndSync(Advanced, "advanced-pass");
            ViewModel<ProjectListViewModel>().ItemSelected.Execute("Street Trees");
            // The survey job is opened explicitly, before the feature is created in it by
            // definition ID.
            ApplicationController.Instance.OpenJob(ApplicationController.Instance.DataManager.CurrentProject.Jobs.Single(j => j.ID == SurveyJob));
            ApplicationController.Instance.CreateNewFeature(new Guid("6f1f7a2e-0103-4c5e-9a10-000000000002"));
            string photo = Path.Combine(_folder, "IMG00003.jpg");
            using (var image = new Bitmap(400, 300))
                image.Save(photo, ImageFormat.Jpeg);
            ((ImageElement)ViewModel<FormViewModel>().GetElement("Photo")).Items.Add(new ImageElementItem(photo));
            return ViewModel<FormViewModel>();
        }

        [Fact]
        public void Forms_PhotoOfASyncedFeature_ShowsAsAThumbnailWhenAnotherDeviceOpensItsForm()
        {
            // The first device saves the feature with its photo and waits until it is sent, then
            // its host is stopped.
            Guid id = SaveTreeSurvey(OpenNewTreeSurveyWithAPhoto(), "T-12", "6").ID;

            _host.Stop();
            // Clears the IoC container so the new host starts without view models left from the
            // stopped one.
            SimpleIoc.Default.Reset();
            // A second host with its own data folder connects to the same server port, so it
            // behaves as another device of the same user.
            _host = FieldAppHost.Start(Path.Combine(_folder, "second device"), "http://127.0.0.1:" + _port, new StringReader(""));
            ViewNavigator.ShowLogin();
            SignInAndSync(Advanced, "advanced-pass");
            ViewModel<ProjectListViewModel>().ItemSelected.Execute("Street Trees");
            Job job = ApplicationController.Instance.DataManager.CurrentProject.Jobs.Single(j => j.ID == SurveyJob);
            ApplicationController.Instance.OpenJob(job);
            // The feature arrives through the sync after the job opens, so the test waits for it
            // before opening the form.
            WaitFor(() => job.GetEntity(id) != null);
            ViewNavigator.ShowFormReadOnly(id);
            ImageElementItem item = ((ImageElement)ViewModel<FormViewModel>().GetElement("Photo")).Items.Single();
            // The photo file has to be fetched from the server before the thumbnail can be read.
            WaitFor(() => !item.ImageNeedsDownloading);
            using (var thumbnail = Image.FromFile(item.FileName))
                Assert.Equal(new Size(100, 100), thumbnail.Size);
        }

        /// <summary>
        /// Deleting the photo after saving and storing the feature again makes the next sync send
        /// the feature without the file and report the missing photo as its error.
        /// </summary>
        [Fact]
        public void Forms_PhotoGoneFromTheDevice_TheFeatureIsSentWithoutIt_TheSyncSaysSo()
        {
            FormViewModel form = OpenNewTreeSurveyWithAPhoto();
            ImageElementItem photo = ((ImageElement)form.GetElement("Photo")).Items.Single();
            Entity entity = SaveTreeSurvey(form, "T-13", "7");
            File.Delete(photo.FileName);
            ApplicationController.Instance.StoreEntity(entity.Job, entity, false);
            SyncManager syncManager = ApplicationController.Instance.SyncManager;
            // Waits for both the sent feature and the error flag, since the error is set during
            // the sync pass.
            WaitFor(() => entity.Synchronized && syncManager.SyncStatus.SyncErrorOccurred);
            Assert.Equal(TerraFlexStrings.PhotoFileNotSentMissingFromDevice, syncManager.SyncStatus.DetailedErrorMessage);
        }

        [Fact]
        public void Forms_Inspector_FromHomeToInspectionList_InspectionWithASubInspectionCreatedAndEdited_InspectingEachFeatureCompletesTheJob()
        {
            // The inspector signs in through the inspector login and home views rather than
            // SignInAndSync.
            _host.View.NavigateTo("FILoginView");
            var login = ViewModel<FILoginViewModel>();
            login.ServerPath = "127.0.0.1";
            login.IdentificationText = "inspector-01";
            login.Password = "inspect-pass";
            login.LoginCommand.Execute(null);
            WaitFor(() => View == "FIHomeView");
            var home = ViewModel<FIHomeViewModel>();
            // Startup actions move from the home view to the project list, which the wait
            // confirms.
            home.DoStartupActions();
            WaitFor(() => View == "ProjectListView");
            ViewModel<ProjectListViewModel>().ItemSelected.Execute("Street Trees");
            ApplicationController.Instance.OpenJob(ApplicationController.Instance.DataManager.CurrentProject.Jobs.Single(j => j.ID == SurveyJob));
            home.CreateNewFeatureCommand.Execute(null);
            var types = ViewModel<FeatureTypesListViewModel>();
            types.ItemSelectedCommand.Execute(types.FeatureTypesList.Single(t => t.Name == "Tree survey"));
            Entity tree = SaveTreeSurvey(ViewModel<FormViewModel>(), "T-12", "6");
            // JobStatus counts inspected features over features in the job: the new tree makes it
            // "0 / 1".
            Assert.Equal("0 / 1", home.JobStatus);

            Assert.Equal("FIInspectionListView", View);
            var inspections = ViewModel<FIInspectionListViewModel>();
            inspections.ItemSelectedCommand.Execute(inspections.FeatureTypesList.Single(t => t.Name == "Tree inspection"));
            var inspection = ViewModel<FormViewModel>();
            var branches = (SubInspectionElement)inspection.GetElement("Branches");
            // Choosing the last choice opens a new sub-inspection over the inspection form.
            branches.Value = branches.ObjectChoices.Last();
            Assert.Equal("FISubInspectionView", View);
            var branch = ViewModel<FISubInspectionViewModel>();
            // The sub-inspection takes "TreeName" from the tree through the inspection.
            Assert.Equal("T-12", branch.Entity.AttributeSet.GetAttribute("TreeName").Value);
            ((EntryElement)branch.GetElement("Branch")).StringValue = "North limb";
            branch.Save();
            branch.Close();
            // After the branch is saved, the element lists two choices.
            Assert.Equal(2, branches.ObjectChoices.Count);
            Entity parent = inspection.Entity;
            inspection.Save();
            inspection.Close();
            WaitUntilSent(parent);
            // With the inspection sent, the one feature counts as inspected.
            Assert.Equal("1 / 1", home.JobStatus);

            // The relations run tree to inspection to branch, each with exactly one destination
            // entity.
            Entity stored = tree.GetDestinationRelatedEntities().Single();
            Entity child = stored.GetDestinationRelatedEntities().Single();
            Assert.Equal("North limb", child.AttributeSet.GetAttribute("Branch").Value);

            ViewNavigator.ShowFormEdit(stored.ID);
            inspection = ViewModel<FormViewModel>();
            branches = (SubInspectionElement)inspection.GetElement("Branches");
            // Reopening the stored inspection, the first choice is the saved branch, edited in
            // place so the same child entity changes.
            branches.Value = branches.ObjectChoices.First();
            branch = ViewModel<FISubInspectionViewModel>();
            ((EntryElement)branch.GetElement("Branch")).StringValue = "South limb";
            branch.Save();
            branch.Close();
            inspection.Close();
            // Only the child is waited for, since the inspection itself is closed without saving.
            WaitUntilSent(child);
            Assert.Equal("South limb", child.AttributeSet.GetAttribute("Branch").Value);
            Assert.Equal(WorkStatus.Stored, child.WorkStatus);
            // Opening the stored inspection's sub-inspection left the inspection unchanged.
            Assert.Equal("1 / 1", home.JobStatus);
            // Once every feature is inspected, the startup actions write a request to confirm
            // completing the task to the output.
            home.DoStartupActions();
            Assert.Contains("CONFIRM Complete task", _output.ToString());
        }

        /// <summary>
        /// Setting the flag on the definition and reopening the form makes a new form read it;
        /// without a position element the only error is the missing point, and the empty "Height"
        /// adds none.
        /// </summary>
        [Fact]
        public void Forms_RequiredGeometryNotCollected_FailsTheCheckOnAFormWithoutAPositionRow()
        {
            FormViewModel form = OpenNewTreeSurvey();
            form.Entity.Definition.GeometryCollectionRequired = true;
            form.Cancel();
            form.Close();
            ApplicationController.Instance.CreateNewFeature(form.Entity.DefinitionID);
            form = ViewModel<FormViewModel>();
            form.PositionElement = null;
            ((EntryElement)form.GetElement("Name")).StringValue = "T-9";
            var errors = new List<string>();
            Assert.False(form.ValidateElementValues(errors));
            Assert.Equal(new[] { TerraFlexStrings.PointMustBeCollected }, errors);
        }

        [Fact]
        public void Forms_ParentEditedThenASubInspectionOpened_TheParentResumedStillHasItsChanges()
        {
            SignInAndSync(Advanced, "advanced-pass");
            ViewModel<ProjectListViewModel>().ItemSelected.Execute("Street Trees");
            // Creates an inspection directly by definition ID, outside any inspected feature.
            ApplicationController.Instance.CreateNewFeature(new Guid("6f1f7a2e-0104-4c5e-9a10-000000000002"));
            var inspection = ViewModel<FormViewModel>();
            ((EntryElement)inspection.GetElement("Result")).StringValue = "Sound";
            var branches = (SubInspectionElement)inspection.GetElement("Branches");
            branches.Value = branches.ObjectChoices.Last();
            Assert.Equal("FISubInspectionView", View);
            // The parent's view made anew (as the host may do) resumes the parent's state.
            var resumed = Services.Get<FormViewModel>(Guid.NewGuid().ToString());
            resumed.Initialize(new FormViewModelData { Guid = inspection.Entity.ID });
            // The new instance must report the edit made before the sub-inspection opened, so the
            // parent's state outlives its first view model.
            Assert.True(resumed.HasChanges);
            // Cleanup releases the extra view model created here.
            resumed.Cleanup();
        }

        /// <summary>
        /// The usage expression returns the name of an AttributeUse; with no value for "Protected"
        /// it yields Hidden, with true it yields RequiredEdit.
        /// </summary>
        [Fact]
        public void RuleEvaluator_ShowsAndRequiresByTheRule_AMalformedRuleIsReportedAndHides()
        {
            var definition = new EntityDefinition { ID = Guid.NewGuid(), Name = "Rule" };
            definition.Attributes.Add(new AttributeDefinition { Name = "Protected", EditType = AttributeType.Boolean, StorageType = AttributeType.Boolean });
            var entity = new Job { ID = Guid.NewGuid() }.CreateNewEntity(definition);
            var rule = new AttributeStepDefinition { Name = "Reason" };
            rule.UsageExpression.Text = "true.Equals(Protected) ? \"RequiredEdit\" : \"Hidden\"";
            var evaluator = new FieldActionStepEvaluator(rule);
            var errors = new List<string>();
            Assert.Equal(AttributeUse.Hidden, evaluator.EvaluateUsageExpression(entity, new Dictionary<string, object>(), errors));
            Assert.Equal(AttributeUse.RequiredEdit, evaluator.EvaluateUsageExpression(entity, new Dictionary<string, object> { { "Protected", true } }, errors));
            Assert.Empty(errors);

            // The same evaluator reads the changed text: the malformed expression falls back to
            // Hidden and appends exactly one error.
            rule.UsageExpression.Text = "Protected &&";
            Assert.Equal(AttributeUse.Hidden, evaluator.EvaluateUsageExpression(entity, new Dictionary<string, object>(), errors));
            Assert.Single(errors);
        }

        /// <summary>
        /// The average horizontal accuracy is scaled by 100, so 0.123 shows as "12.3", and the
        /// element becomes read-only.
        /// </summary>
        [Fact]
        public void AutoField_EstimatedAccuracy10cm_ShowsTheFeaturesAccuracyInCentimetres()
        {
            var definition = new EntityDefinition { ID = Guid.NewGuid(), Name = "Point", GeometryType = Brimeto.MGISSDK.Geometries.GeometryType.Point };
            var entity = new Job { ID = Guid.NewGuid() }.CreateNewEntity(definition);
            entity.EstimatedAccuracy.AverageHorizontal = 0.123;
            var element = new EntryElement("Accuracy");
            new AutoFieldHandler().AddAutoField(AutoFieldType.EstimatedAverageAccuracy10cm, element, entity, false);
            Assert.Equal("12.3", element.StringValue);
            Assert.True(element.ReadOnly);
        }

        /// <summary>
        /// With the flag true the save fills the empty element; with it false an element that
        /// already holds a time keeps it after the save.
        /// </summary>
        [Fact]
        public void AutoField_CreatedTime_IsSetWhenTheFeatureIsCreated_KeptWhenItIsEdited()
        {
            var definition = new EntityDefinition { ID = Guid.NewGuid(), Name = "Point", GeometryType = Brimeto.MGISSDK.Geometries.GeometryType.Point };
            var entity = new Job { ID = Guid.NewGuid() }.CreateNewEntity(definition);
            var created = new DateTimeElement("Created", null, null, null, null);
            var handler = new AutoFieldHandler();
            handler.AddAutoField(AutoFieldType.CreatedDateTimeUtc, created, entity, true);
            handler.Save(null);
            Assert.NotNull(created.DateTimeValue);

            var stored = new DateTime(2020, 5, 4, 3, 2, 1);
            var edited = new DateTimeElement("Created", stored, null, null, null);
            handler.AddAutoField(AutoFieldType.CreatedDateTimeUtc, edited, entity, false);
            handler.Save(null);
            Assert.Equal(stored, edited.DateTimeValue);
        }

        /// <summary>
        /// Both images start as 300 by 200 JPEGs; only the signature gets the orientation block.
        /// </summary>
        [Fact]
        public void Thumbnail_CropsAPhotoToASquare_FitsASignatureTurnedByItsOrientation()
        {
            Directory.CreateDirectory(_folder);
            string photo = Path.Combine(_folder, "IMG00002.jpg");
            string signature = Path.Combine(_folder, "sig-00002.jpg");
            using (var image = new Bitmap(300, 200))
            {
                image.Save(photo, ImageFormat.Jpeg);
                image.Save(signature, ImageFormat.Jpeg);
            }
            // An EXIF block (APP1) with the orientation "rotate 90" after the JPEG's start marker.
            byte[] exif = { 0xFF, 0xE1, 0, 34, (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0, (byte)'I', (byte)'I', 42, 0, 8, 0, 0, 0,
                1, 0, 0x12, 0x01, 3, 0, 1, 0, 0, 0, 6, 0, 0, 0, 0, 0, 0, 0 };
            byte[] jpeg = File.ReadAllBytes(signature);
            // Take(2) keeps the JPEG's start marker, then the block is inserted before the rest of
            // the file.
            File.WriteAllBytes(signature, jpeg.Take(2).Concat(exif).Concat(jpeg.Skip(2)).ToArray());

            // The photo is cropped to a 100 by 100 square.
            using (var thumbnail = Image.FromFile(Thumbnail.Create(photo)))
                Assert.Equal(new Size(100, 100), thumbnail.Size);
            // The thumbnail is saved next to the image with "_thumbnail" added to the name and a
            // .jpg extension.
            string fitted = Thumbnail.Create(signature);
            Assert.Equal(Path.Combine(_folder, "sig-00002_thumbnail.jpg"), fitted);
            // Turned by its orientation, the 300 by 200 signature becomes 200 by 300; fitting it
            // to 100 high gives 200 × 100 / 300 = 66.7, kept as 66 wide.
            using (var thumbnail = Image.FromFile(fitted))
                Assert.Equal(new Size(66, 100), thumbnail.Size);
        }
    }
}
