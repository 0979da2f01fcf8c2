/*
 * Builds the list shown for one feature and routes row selections to forms. The list starts with a
 * read-only entry for the feature itself, then one row for each existing related inspection
 * entity, then a header followed by one row for each related definition that has no entity yet.
 * Initialize or Init stores the feature's id and builds the list. Project open, project close and
 * entity-added events rebuild it until Cleanup unsubscribes. InspectionTypeData carries each row's
 * kind, ids and image state, which both the view and DoItemSelected read.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Brimeto.MGISSDK.Data.Field;
using Brimeto.OBVANEX.Resources;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    /// <summary>
    /// Navigation payload whose Guid is the id of the feature entity whose inspections are listed.
    /// </summary>
    public class FIInspectionListViewModelData
    {
        public Guid Guid { get; set; }
    }
    public class FIInspectionListViewModel : ViewModelBaseEx
    {
        /// <summary>
        /// Raised at the end of each BuildList call that gets past the project and job checks,
        /// after all rows have been added.
        /// </summary>
        public event EventHandler FeatureTypesListChanged;

        private readonly ApplicationController _applicationController = ApplicationController.Instance;
        private readonly DataManager _dataManager = ApplicationController.Instance.DataManager;
        private ObservableCollection<InspectionTypeData> _featureTypesList = new ObservableCollection<InspectionTypeData>();
        /// <summary>
        /// Id of the feature entity, looked up again in the current job on every rebuild and on
        /// every selection.
        /// </summary>
        private Guid _entityId;

        private RelayCommand<InspectionTypeData> _itemSelectedCommand;

        public FIInspectionListViewModel()
            : base("FIInspectionListView")
        {

        }

        /// <summary>
        /// Expects a FIInspectionListViewModelData; any other object leaves navData null, and
        /// reading its Guid then throws. The subscriptions added here are removed in Cleanup, so
        /// each Initialize should be paired with one Cleanup; calling Initialize twice would make
        /// every event rebuild the list twice.
        /// </summary>
        public override void Initialize(object data)
        {
            var navData = data as FIInspectionListViewModelData;
            _entityId = navData.Guid;
            BuildList();

            _applicationController.ProjectOpened += applicationController_ProjectOpened;
            _applicationController.ProjectClosed += applicationController_ProjectClosed;
            _applicationController.EntityAdded += applicationController_EntityAdded;
        }

        public override void Cleanup()
        {
            _applicationController.ProjectOpened -= applicationController_ProjectOpened;
            _applicationController.ProjectClosed -= applicationController_ProjectClosed;
            _applicationController.EntityAdded -= applicationController_EntityAdded;

            base.Cleanup();
        }

        /// <summary>
        /// Points the view model at another feature and rebuilds the list without adding or
        /// removing any event subscriptions.
        /// </summary>
        public void Init(FIInspectionListViewModelData nav)
        {
            _entityId = nav.Guid;
            BuildList();
        }

        void applicationController_ProjectOpened(object sender, Brimeto.MGISSDK.Data.Field.ObjectEventArgs e)
        {
            BuildList();
        }

        void applicationController_ProjectClosed(object sender, EventArgs e)
        {
            BuildList();
        }

        void applicationController_EntityAdded(Entity entity)
        {
            BuildList();
        }

        /// <summary>
        /// Clears and refills the existing collection, so the bound ObservableCollection instance
        /// is reused. With no open project or job, the list is left empty and the change event is
        /// not raised. Example: definitions named B and A, where A has two related entities and B
        /// has none, produce the feature row, two A rows, the unassigned header, and then one B
        /// row.
        /// </summary>
        private void BuildList()
        {
            FeatureTypesList.Clear();
            if (_dataManager.CurrentProject == null) return; // No project is open.
            if (_dataManager.CurrentJob == null) return; // No job is open.

            var feature = _dataManager.CurrentJob.GetEntity(_entityId);
            var inspectionDefinitions = _dataManager.CurrentProject.GetDestinationRelatedEntityDefinitions(feature.Definition);

            var inspections = feature.GetDestinationRelatedEntities();
            // Sorting by Name sets the row order: assigned inspections follow their definition's
            // position, and unassigned rows keep the same order.
            inspectionDefinitions.Sort((e1, e2) => e1.Name.CompareTo(e2.Name));
            var formEntry = new InspectionTypeData(InspectionType.Feature, TerraFlexStrings.FI_FeatureInfo, feature);
            FeatureTypesList.Add(formEntry);

            List<InspectionTypeData> unassigned = new List<InspectionTypeData>();

            foreach (var definition in inspectionDefinitions)
            {
                // Groups existing related entities under their definition; a definition with none
                // is held back for the unassigned section.
                var entityList = inspections.Where(s => s.DefinitionID == definition.ID).ToList();
                if (entityList.Count > 0)
                {
                    foreach (var e in entityList)
                    {
                        var entry = new InspectionTypeData(definition, e.ID);
                        FeatureTypesList.Add(entry);
                    }
                }
                else
                {
                    unassigned.Add(new InspectionTypeData(definition, null));
                }
            }

            // The header is added only when at least one definition has no entity.
            if (unassigned.Count > 0)
            {
                FeatureTypesList.Add(new InspectionTypeData(TerraFlexStrings.FI_UnassignedInspections));
                foreach (var entry in unassigned)
                {
                    FeatureTypesList.Add(entry);
                }
            }

            if (FeatureTypesListChanged != null)
            {
                FeatureTypesListChanged(this, EventArgs.Empty);
            }
        }

        public ObservableCollection<InspectionTypeData> FeatureTypesList
        {
            get { return _featureTypesList; }
            set
            {
                _featureTypesList = value;
                RaisePropertyChanged(() => FeatureTypesList);
            }
        }

        public RelayCommand<InspectionTypeData> ItemSelectedCommand
        {
            get
            {
                // Created on first access and cached, so bindings always get the same command
                // instance.
                return _itemSelectedCommand ?? (_itemSelectedCommand = new RelayCommand<InspectionTypeData>(DoItemSelected));
            }
        }


        /// <summary>
        /// Acts only when the controller allows creating features; otherwise it shows the title and
        /// message the controller returned. A feature row opens a read-only form and a row with an
        /// entity id opens an edit form. Any other row opens a create form for definition data.Id,
        /// linked to the feature.
        /// </summary>
        private void DoItemSelected(InspectionTypeData data)
        {
            string title;
            string message;

            if (_applicationController.CanCreateNewFeatures(out title, out message))
            {
                if (data.InspectionType == InspectionType.Feature)
                {
                    ViewNavigator.ShowFormReadOnly(data.EntityId);
                    return;
                }

                if (data.EntityId != Guid.Empty)
                {
                    ViewNavigator.ShowFormEdit(data.EntityId);
                    return;
                }

                var feature = _dataManager.CurrentJob.GetEntity(_entityId);
                // Single requires exactly one relationship from the feature's definition to the
                // chosen definition; if there are none or several, it throws.
                var relationshipDefinition = _dataManager.CurrentProject.RelationshipDefinitions.Single(rel => rel.DestinationID == data.Id && rel.OriginID == feature.Definition.ID);

                ViewNavigator.ShowFormCreate(data.Id, feature.ID, relationshipDefinition.ID);
            }
            else
            {
                AlertService.Show(title, message);
            }
        }
    }

    /// <summary>
    /// Row model built by one of three constructors: a header that has only a name, the feature
    /// row, or a definition row whose kind depends on whether an entity exists and on its work
    /// status.
    /// </summary>
    public class InspectionTypeData
    {
        private readonly string _name;
        private readonly InspectionTypeImageData _imageData;
        private readonly bool _isHeader;
        private bool _isInspected;

        public string Name { get { return _name; } }

        public Guid Id { get; private set; }

        public Guid EntityId { get; private set; }

        public InspectionTypeImageData ImageData { get { return _imageData; } }

        public InspectionType InspectionType { get; private set; }

        public bool IsHeader { get { return _isHeader; } }

        public bool IsInspected { get { return _isInspected; } }

        public InspectionTypeData(string name)
        {
            _name = name;
            _isHeader = true;
        }

        public InspectionTypeData(InspectionType type, string name, Entity entity)
        {
            InspectionType = type;
            _name = name;
            EntityId = entity.ID;
        }

        public InspectionTypeData(EntityDefinition definition, Guid? entityId)
        {
            _name = EntityLabelHelper.GetAliasName(definition, false);
            Id = definition.ID;
            // Starts as none so unassigned rows get no work status in their image
            // data.
            var workStatus = Brimeto.MGISSDK.Data.Common.WorkStatus.WorkStatusNone;

            // With no entity the row is UnassignedInspection; an entity whose status is completed
            // gives UnassignedInspectionDone, and any other status gives Inspection.
            if (entityId.HasValue == false)
            {
                InspectionType = InspectionType.UnassignedInspection;
            }
            else
            {
                var dataManager = ApplicationController.Instance.DataManager;
                // The entity is loaded again from the current job by id so its work status can be
                // read.
                var entity = dataManager.CurrentJob.GetEntity(entityId.Value);
                EntityId = entity.ID;
                workStatus = entity.WorkStatus;
                if (workStatus == Brimeto.MGISSDK.Data.Common.WorkStatus.WorkStatusCompleted)
                {
                    InspectionType = InspectionType.UnassignedInspectionDone;
                }
                else
                {
                    InspectionType = InspectionType.Inspection;
                }
            }

            _imageData = new InspectionTypeImageData(InspectionType, workStatus);
        }
    }

    /// <summary>
    /// Pairs a row kind with a work status for the row image; the one-argument constructor sets the
    /// status to none.
    /// </summary>
    public class InspectionTypeImageData
    {
        public InspectionType InspectionType { get; private set; }

        public Brimeto.MGISSDK.Data.Common.WorkStatus WorkStatus { get; private set; }

        public InspectionTypeImageData(InspectionType inspectionType)
        {
            InspectionType = inspectionType;
            WorkStatus = Brimeto.MGISSDK.Data.Common.WorkStatus.WorkStatusNone;
        }

        public InspectionTypeImageData(InspectionType inspectionType, Brimeto.MGISSDK.Data.Common.WorkStatus workStatus)
        {
            InspectionType = inspectionType;
            WorkStatus = workStatus;
        }
    }
}
