using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using Brimeto.MGISSDK.Data.Field;
using Brimeto.OBVANEX.Resources;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    /// <summary>
    /// This ViewModel is both the Model and the ViewModel for the
    /// Form List contained in the Add Data Tab or Add New Features View.
    /// It supplies a FeatureTypesList property.  The CurrentProject's
    /// List of EntityDefinitions contains subforms and child forms.  We
    /// don't want these simple forms in the Add Form list.  We also want
    /// the most recently used entity definitions listed at the top of the 
    /// list.
    /// </summary>
    public class FeatureTypesListViewModel : ViewModelBaseEx
    {
        #region Members

        /// <summary>
        /// Both fields read the singleton once, at construction, so later replacement of the
        /// instance is not seen here.
        /// </summary>
        private readonly ApplicationController _applicationController = ApplicationController.Instance;
        private readonly DataManager _dataManager = ApplicationController.Instance.DataManager;

        /// <summary>
        /// Initialized here and only cleared, never replaced, by BuildList, so bindings to this
        /// instance stay valid across rebuilds.
        /// </summary>
        private ObservableCollection<FeatureTypesData> _featureTypesList = new ObservableCollection<FeatureTypesData>();
        #endregion

        #region Events

        public event EventHandler FeatureTypesListChanged;

        #endregion

        #region Constructor member(s)

        public FeatureTypesListViewModel()
            : base("FeatureTypesListView")
        {
        }

        /// <summary>
        /// Builds once right away and then rebuilds on every project open, close or entity add;
        /// Cleanup must remove the same three handlers.
        /// </summary>
        public override void Initialize(object data)
        {
            BuildList();
            _applicationController.ProjectOpened += applicationController_ProjectOpened;
            _applicationController.ProjectClosed += applicationController_ProjectClosed;
            _applicationController.EntityAdded += applicationController_EntityAdded;
        }

        private void applicationController_ProjectOpened(object sender, ObjectEventArgs e)
        {
            BuildList();
        }

        private void applicationController_ProjectClosed(object sender, EventArgs e)
        {
            BuildList();
        }

        private void applicationController_EntityAdded(Entity entity)
        {
            BuildList();
        }

        public override void Cleanup()
        {
            _applicationController.ProjectOpened -= applicationController_ProjectOpened;
            _applicationController.ProjectClosed -= applicationController_ProjectClosed;
            _applicationController.EntityAdded -= applicationController_EntityAdded;
            base.Cleanup();
        }

        private void BuildList()
        {
            // Cleared first so repeated events never duplicate rows; with no open project the list
            // stays empty and ErrorText explains why.
            FeatureTypesList.Clear();

            if (_dataManager.CurrentProject == null)
            {
                return;
            }
            
            // Runs before the main loop so the optional recent section sits at the top, ahead of
            // the alphabetical list.
            AddRecentEntityDefinitions();

            List<EntityDefinition> definitions = _dataManager.CurrentProject.EntityDefinitions;
            // Sorts the project's own list in place, so its order changes for every other user of
            // EntityDefinitions.
            definitions.Sort((e1, e2) => e1.Name.CompareTo(e2.Name));

            // Every relationship destination is a child form; several relationships may share a
            // DestinationID, so the first of each is kept.
            Dictionary<Guid, RelationshipDefinition> childDefs = _dataManager.CurrentProject
                  .RelationshipDefinitions.GroupBy(s => s.DestinationID).ToDictionary(g => g.Key, g => g.First());

            Dictionary<Guid, RelationshipDefinition> subFormDefs = _dataManager.CurrentProject
                  .RelationshipDefinitions.Where(s => childDefs.ContainsKey(s.OriginID))
                  .GroupBy(s => s.DestinationID).ToDictionary(g => g.Key, g => g.First());

            foreach (EntityDefinition definition in definitions)
            {
                // Only definitions that are never a relationship destination appear, leaving the
                // top-level forms a user can start from.
                if (!(childDefs.ContainsKey(definition.ID) || subFormDefs.ContainsKey(definition.ID)))
                {
                    FeatureTypesList.Add(new FeatureTypesData(definition));
                }
            }

            // Copied to a local so an unsubscribe between the null check and the call cannot leave
            // a null delegate.
            var handler = FeatureTypesListChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void AddRecentEntityDefinitions()
        {
            // A recent section only helps in a long list: under 8 definitions, or with no recent
            // ones, nothing is added.
            List<EntityDefinition> recentDefinitions = _applicationController.GetRecentEntityDefinitions();

            // No recent forms to add or have only a few forms, therefore not need to list recent forms
            if (_dataManager.CurrentProject.EntityDefinitions.Count < 8 || recentDefinitions.Count == 0)
            {
                return;
            }

            if (recentDefinitions.Count > 0)
            {
                int count = 0;
                // Header rows are text-only entries; DoItemSelected ignores them because they are
                // not features.
                FeatureTypesList.Add(new FeatureTypesData(TerraFlexStrings.Recent));
                foreach (EntityDefinition definition in recentDefinitions)
                {
                    FeatureTypesList.Add(new FeatureTypesData(definition));
                    // At most three recent forms are shown. Example: 10 definitions and 5 recent
                    // give Recent, 3 forms, All, then the filtered alphabetical list.
                    if (++count == 3)
                    {
                        break;
                    }
                }
                FeatureTypesList.Add(new FeatureTypesData(TerraFlexStrings.All));
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets the Project's EntityDefinitions List
        /// </summary>
        public ObservableCollection<FeatureTypesData> FeatureTypesList
        {
            get { return _featureTypesList; }
            set
            {
                _featureTypesList = value;
                RaisePropertyChanged(() => FeatureTypesList);
            }
        }

        private RelayCommand<FeatureTypesData> _itemSelectedCommand = null;

        /// <summary>
        /// The Command run when the user selects an item in the listbox.
        /// </summary>
        public RelayCommand<FeatureTypesData> ItemSelectedCommand
        {
            get
            {
                return _itemSelectedCommand ?? (_itemSelectedCommand = new RelayCommand<FeatureTypesData>(DoItemSelected));
            }
        }

        private void DoItemSelected(FeatureTypesData data)
        {
            // Only rows built from a definition create a feature; the Recent and All headers are
            // skipped.
            if (data.IsFeature)
            {
                string cantCreateTitle, cantCreateMessage;
                // The controller decides whether creation is allowed right now; if not, its title
                // and message are shown unchanged.
                if (_applicationController.CanCreateNewFeatures(out cantCreateTitle, out cantCreateMessage))
                {
                    _applicationController.CreateNewFeature(data.Id);
                }
                else
                {
                    AlertService.Show(cantCreateTitle, cantCreateMessage);
                }
            }
        }

        /// <summary>
        /// Gets the text to return when there will be no entry selections thi list view.
        /// </summary>
        public string ErrorText
        {
            get
            {
                // An empty list is told apart by cause: no projects at all, or a project without
                // top-level form templates.
                if (FeatureTypesList.Count == 0)
                {
                    if (_applicationController.DataManager.Projects.Count == 0)
                    {
                        return TerraFlexStrings.NoProjectsWereReceived;
                    }

                    return TerraFlexStrings.CurrentProjectHasNoFormTemplates;
                }

                return string.Empty;
            }
        }
        #endregion
    }
}
