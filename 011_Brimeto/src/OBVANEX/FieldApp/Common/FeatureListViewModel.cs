/*
 * Keeps two lists of the current job's entities that EntityHelper counts as features or
 * inspections without a feature: a complete sorted list, and the bound FeatureList holding the
 * part that passes the EntityFilter and search text. Initialize subscribes to application,
 * position and navigation events, then loads, sorts and filters; Cleanup stashes the view's scroll
 * state in a static field and detaches the handlers. Selection belongs to the
 * ApplicationController, and this class mirrors its changes onto item flags and scroll targets.
 * Added or changed entities are placed by a linear scan with the sort comparer, and new positions
 * refresh distances a slice at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using Brimeto.MGISSDK.Data.Field;
using Brimeto.MGISSDK.Positions;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.FieldApp.Common.Utilities;
using Brimeto.OBVANEX.Resources;
using Brimeto.OBVANEX.Utilities;
using Entity = Brimeto.MGISSDK.Data.Field.Entity;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    public class FeatureListViewModel : ViewModelBaseEx
    {
        private readonly ApplicationController _applicationController = ApplicationController.Instance;
        /// <summary>
        /// Not readonly because Initialize and the PositionSourceChanged handler replace it;
        /// handlers must be detached from the same instance they were attached to.
        /// </summary>
        private IPositionSource _positionSource = ApplicationController.Instance.PositionSource;
        private readonly DataManager _dataManager = ApplicationController.Instance.DataManager;
        /// <summary>
        /// Static so it outlives this view model: Cleanup writes it, and the next instance's
        /// SetInitialScrollState reads it once and sets it back to null.
        /// </summary>
        private static FeatureListState _featureListState;
        /// <summary>
        /// While true, the next UpdateDistances pass covers every visible item rather than a slice;
        /// set by Initialize and JobOpened, cleared after that one pass.
        /// </summary>
        private bool _freshLoad = true;
        /// <summary>
        /// Opaque object handed over by the view through SavedListState; this class never looks
        /// inside, only carries it through FeatureListState.
        /// </summary>
        private object _savedListState;
        private bool _restoreListState;
        /// <summary>
        /// Round-robin cursor into FeatureList for UpdateDistances, so each call continues where
        /// the previous one stopped and wraps to 0 past the end.
        /// </summary>
        private int _lastDistanceIndex;
        private readonly SettingsManager _settingsManager = SettingsManager.Instance;
        private bool _projectHasThumbnails;
        /// <summary>
        /// -1 means there is no row to scroll to.
        /// </summary>
        private int _scrollTargetIndex = -1;
        private FeatureListItem _scrollTargetItem;
        /// <summary>
        /// Visible subset of _completeList in the same order, after the entity filter and search
        /// text are applied; this is what the view binds to.
        /// </summary>
        private readonly ObservableCollectionEx<FeatureListItem> _featureList = new ObservableCollectionEx<FeatureListItem>();
        private FeatureListItem _selectedItem;
        private bool _isItemSelected;
        /// <summary>
        /// While true, incoming positions do not refresh distances.
        /// </summary>
        private bool _deferUpdates;
        private bool _noFeatures;
        private readonly NavigationController _navigationController = ApplicationController.Instance.NavigationController;
        private bool _showNavigation;
        private bool _navigationInfoIsValid;
        private float _navigationArrowRotation;
        private string _navigationDistanceText;
        private RelayCommand<FeatureListItem> _toggleItemSelectionCommand;
        private RelayCommand<FeatureListItem> _editItemCommand;
        private RelayCommand _editSelectEntityCommand;

        private readonly List<FeatureSortOrder> _sortOrders;
        private readonly List<string> _sortOrderDescriptions;
        private readonly List<string> _layerNames = new List<string>();
        /// <summary>
        /// Every shown entity of the current job in sort order, regardless of filter or search; the
        /// source FilterList rebuilds the visible list from.
        /// </summary>
        private readonly List<FeatureListItem> _completeList = new List<FeatureListItem>();
        /// <summary>
        /// Starts empty rather than null so the StartsWith and Length checks in the SearchString
        /// setter work on the first input.
        /// </summary>
        private string _searchString = "";
        private string _showingOfText;
        private bool _searchViewIsVisible;
        private bool _filterTextIsVisible;

        public string CollectedFormsEmptyLabel
        {
            get { return TerraFlexStrings.CollectedFormsEmpty; }
        }

        private FilterOptions _filterOptions = new FilterOptions();

        /// <summary>
        /// Both lists below are index-aligned: entry i of _sortOrders is described by entry i of
        /// _sortOrderDescriptions, e.g. Distance and its text both sit at index 4, so any change
        /// must keep them in the same order.
        /// </summary>
        public FeatureListViewModel()
            : base("FeatureListView")
        {
            _sortOrders = new List<FeatureSortOrder>(6)
                             {
                                 FeatureSortOrder.CreationTime,
                                 FeatureSortOrder.Layer,
                                 FeatureSortOrder.Label1,
                                 FeatureSortOrder.Label2,
                                 FeatureSortOrder.Distance,
                                 FeatureSortOrder.Status
                             };
            _sortOrderDescriptions = new List<string>(6)
                             {
                                 TerraFlexStrings.CreationTime,
                                 TerraFlexStrings.Layer,
                                 TerraFlexStrings.Label1,
                                 TerraFlexStrings.Label2,
                                 TerraFlexStrings.Distance,
                                 TerraFlexStrings.Status
                             };
        }

        /// <summary>
        /// Order matters: the position source is re-read before its events are attached, hidden
        /// layer IDs are loaded before LoadFeatureList runs its FilterList pass through the same
        /// EntityFilter, and SetInitialScrollState runs after loading because it searches
        /// FeatureList for the selected entity.
        /// </summary>
        public override void Initialize(object data)
        {
            _positionSource = _applicationController.PositionSource;
            _freshLoad = true;
            _lastDistanceIndex = 0;
            _applicationController.ProjectOpened += applicationController_ProjectOpened;
            _applicationController.ProjectClosed += applicationController_ProjectClosed;

            _applicationController.JobOpened += applicationController_JobOpened;
            _applicationController.JobClosed += applicationController_JobClosed;

            _applicationController.EntityAdded += applicationController_EntityAdded;
            _applicationController.EntityChanged += applicationController_EntityChanged;
            _applicationController.EntityCancelled += applicationController_EntityCancelled;

            _applicationController.PositionSourceChanged += applicationController_PositionSourceChanged;
            _applicationController.SelectedEntityChanged += applicationController_SelectedEntityChanged;

            _positionSource.NewPosition += positionSource_NewPosition;
            _positionSource.ReceivingPositionsChanged += positionSource_ReceivingPositionsChanged;

            _navigationController.NavigationInfoChanged += navigationController_NavigationInfoChanged;

            EntityFilter.LoadFeatureLayerHiddenIds();
            LoadFeatureList();
            SetInitialScrollState();
            UpdateNavigationInfo(_navigationController.NavigationInfo);
        }

        /// <summary>
        /// The scroll state is stored only when the view supplied one, keyed by the current job ID
        /// and selected entity ID so the next Initialize can tell whether it still applies. Every
        /// handler attached in Initialize is then detached.
        /// </summary>
        public override void Cleanup()
        {
            if (_savedListState != null)
            {
                _featureListState = new FeatureListState(GetCurrentJobId(), GetSelectedEntityId(), _savedListState);
            }

            _applicationController.ProjectOpened -= applicationController_ProjectOpened;
            _applicationController.ProjectClosed -= applicationController_ProjectClosed;

            _applicationController.JobOpened -= applicationController_JobOpened;
            _applicationController.JobClosed -= applicationController_JobClosed;

            _applicationController.EntityAdded -= applicationController_EntityAdded;
            _applicationController.EntityChanged -= applicationController_EntityChanged;
            _applicationController.EntityCancelled -= applicationController_EntityCancelled;

            _applicationController.PositionSourceChanged -= applicationController_PositionSourceChanged;
            _applicationController.SelectedEntityChanged -= applicationController_SelectedEntityChanged;

            _positionSource.NewPosition -= positionSource_NewPosition;
            _positionSource.ReceivingPositionsChanged -= positionSource_ReceivingPositionsChanged;

            _navigationController.NavigationInfoChanged -= navigationController_NavigationInfoChanged;

            base.Cleanup();
        }

        /// <summary>
        /// Written by the view before Cleanup, and read back after SetInitialScrollState has copied
        /// a matching stored state into it.
        /// </summary>
        public object SavedListState
        {
            set { _savedListState = value; }
            get { return _savedListState; }
        }

        /// <summary>
        /// True only when SetInitialScrollState found a stored state for the same job and a
        /// matching or empty selection.
        /// </summary>
        public bool RestoreListState
        {
            get { return _restoreListState; }
        }

        public bool ProjectHasThumbnails
        {
            get { return _projectHasThumbnails; }
            set { Set(() => ProjectHasThumbnails, ref _projectHasThumbnails, value); }
        }

        public int ScrollTargetIndex
        {
            get { return _scrollTargetIndex; }
            set { Set(() => ScrollTargetIndex, ref _scrollTargetIndex, value); }
        }

        public FeatureListItem ScrollTargetItem
        {
            get { return _scrollTargetItem; }
            set { Set(() => ScrollTargetItem, ref _scrollTargetItem, value); }
        }

        /// <summary>
        /// Passing null takes the else branch of ToggleItemSelection, which sets the selected
        /// entity to null.
        /// </summary>
        public void ClearSelection()
        {
            ToggleItemSelection(null);
        }

        /// <summary>
        /// Assigned by SetSelectedItem; IsItemSelected is updated only when the value actually
        /// changes.
        /// </summary>
        public FeatureListItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (Set(() => SelectedItem, ref _selectedItem, value))
                {
                    IsItemSelected = _selectedItem != null;
                }
            }
        }

        /// <summary>
        /// The search view is shown only when there are features and nothing is selected, e.g.
        /// selecting a row hides it and clearing the selection shows it again.
        /// </summary>
        public bool IsItemSelected
        {
            get { return _isItemSelected; }
            set
            {
                if (Set(() => IsItemSelected, ref _isItemSelected, value))
                {
                    SearchViewIsVisible = !NoFeatures && !IsItemSelected;
                }
            }
        }

        /// <summary>
        /// Lets the view pause distance refreshes; positions arriving meanwhile are skipped, not
        /// queued.
        /// </summary>
        public bool DeferUpdates
        {
            set { _deferUpdates = value; }
            get { return _deferUpdates; }
        }

        /// <summary>
        /// Recomputes search view visibility with the same rule as IsItemSelected, so whichever of
        /// the two changes last decides it.
        /// </summary>
        public bool NoFeatures
        {
            get { return _noFeatures; }
            set
            {
                if (Set(() => NoFeatures, ref _noFeatures, value))
                {
                    SearchViewIsVisible = !NoFeatures && !IsItemSelected;
                }
            }
        }

        public bool ShowNavigation
        {
            get { return _showNavigation; }
            set { Set(() => ShowNavigation, ref _showNavigation, value); }
        }

        public bool NavigationInfoIsValid
        {
            get { return _navigationInfoIsValid; }
            set { Set(() => NavigationInfoIsValid, ref _navigationInfoIsValid, value); }
        }

        public float NavigationArrowRotation
        {
            get { return _navigationArrowRotation; }
            set { Set(() => NavigationArrowRotation, ref _navigationArrowRotation, value); }
        }

        public string NavigationDistanceText
        {
            get { return _navigationDistanceText; }
            set { Set(() => NavigationDistanceText, ref _navigationDistanceText, value); }
        }

        public ObservableCollectionEx<FeatureListItem> FeatureList
        {
            get { return _featureList; }
        }

        /// <summary>
        /// Each command is created on first access and reused afterwards.
        /// </summary>
        public RelayCommand<FeatureListItem> ToggleItemSelectionCommand
        {
            get { return _toggleItemSelectionCommand ?? (_toggleItemSelectionCommand = new RelayCommand<FeatureListItem>(ToggleItemSelection)); }
        }

        public RelayCommand<FeatureListItem> EditItemCommand
        {
            get { return _editItemCommand ?? (_editItemCommand = new RelayCommand<FeatureListItem>(EditItem)); }
        }

        public RelayCommand EditSelectEntityCommand
        {
            get { return _editSelectEntityCommand ?? (_editSelectEntityCommand = new RelayCommand(EditSelectEntity)); }
        }

        /// <summary>
        /// Works on the ApplicationController's selected entity rather than a list row: an
        /// inspection without a feature opens the form editor, anything else its inspection list.
        /// </summary>
        public void EditSelectEntity()
        {
            if (EntityHelper.IsInspectionWithoutFeature(_applicationController.SelectedEntity))
            {
                ViewNavigator.ShowFormEdit(_applicationController.SelectedEntity.ID);
                return;
            }
            ViewNavigator.ShowFIInspectionList(_applicationController.SelectedEntity.ID);
        }

        /// <summary>
        /// The order lives in SettingsManager, not in this class. Setting it resorts the complete
        /// list and refilters the visible one, then writes the scroll index field directly, so no
        /// change notification is raised for it.
        /// </summary>
        public FeatureSortOrder SortOrder
        {
            get { return _settingsManager.FeatureListSortOrder; }
            set
            {
                _settingsManager.FeatureListSortOrder = value;
                SortFeatureList();
                if (_featureList.Count != 0)
                {
                    _scrollTargetIndex = 0;
                }
            }
        }

        public List<FeatureSortOrder> SortOrders
        {
            get { return _sortOrders; }
        }

        public List<string> SortOrderDescriptions
        {
            get { return _sortOrderDescriptions; }
        }

        public List<string> LayerNames
        {
            get { return _layerNames; }
        }

        /// <summary>
        /// Input is lower-cased and trailing spaces are dropped. Text that extends the old one can
        /// only narrow the matches, so it filters the current list; any other change may widen
        /// them, so it refilters from the full list.
        /// </summary>
        public string SearchString
        {
            // Example: typing "ab" after "a" takes the first branch and filters only the rows
            // already shown by text; deleting back to "a" takes the second and refilters from the
            // complete list with the entity filter too; the same text again does nothing.
            set
            {
                // Trimming and lower-casing happen before the comparison, so "Pipe " and "pipe"
                // count as the same search.
                value = value.TrimEnd().ToLower();

                if (value.Length > _searchString.Length && value.StartsWith(_searchString))
                {
                    _searchString = value;
                    FeatureList.AssignItems(StringFilterList(_featureList));
                }
                else if (value != _searchString)
                {
                    _searchString = value;
                    FilterList();
                }
            }

            get { return _searchString; }
        }

        public string ShowingOfText
        {
            get { return _showingOfText; }
            set
            {
                if (Set(() => ShowingOfText, ref _showingOfText, value))
                {
                    FilterTextIsVisible = !string.IsNullOrEmpty(_showingOfText);
                }
            }
        }

        public bool SearchViewIsVisible
        {
            get { return _searchViewIsVisible; }
            set { Set(() => SearchViewIsVisible, ref _searchViewIsVisible, value); }
        }

        public bool FilterTextIsVisible
        {
            get { return _filterTextIsVisible; }
            set { Set(() => FilterTextIsVisible, ref _filterTextIsVisible, value); }
        }

        public FilterOptions FilterOptions
        {
            get { return _filterOptions; }
        }

        /// <summary>
        /// Options are applied to the filter first, then the visible list is rebuilt from the
        /// complete list.
        /// </summary>
        public void UpdateFilter(OptionGroupList optionList)
        {
            _filterOptions.ApplyOptions(optionList);
            FilterList();
        }

        public EntityFilter EntityFilter
        {
            get { return _filterOptions.EntityFilter; }
        }

        /// <summary>
        /// When there is neither a status filter nor search text, the whole complete list is shown
        /// and the count text is cleared without testing each entity.
        /// </summary>
        public void FilterList()
        {
            if (EntityFilter.IsStatusFilterNull() && String.IsNullOrEmpty(_searchString))
            {
                FeatureList.AssignItems(_completeList);
                ShowingOfText = "";
                return;
            }

            // Each entity is tested against the filter together with the search text, keeping the
            // complete list's order.
            var newList = _completeList.Where(x => EntityFilter.ShouldBeVisible(x.Entity, _searchString)).ToList();

            // The selection test uses the overload without the search text. Clearing passes this
            // as requester, so the resulting SelectedEntityChanged does not move the scroll
            // target.
            if (_applicationController.SelectedEntity != null && !EntityFilter.ShouldBeVisible(_applicationController.SelectedEntity))
            {
                _applicationController.SetSelectedEntity(null, this);
            }

            FeatureList.AssignItems(newList);

            UpdateShowingOfText();
        }

        /// <summary>
        /// The count text appears only without search text and when the filter hides something,
        /// e.g. 12 of 40 rows gives the subset message; any search text clears it.
        /// </summary>
        public void UpdateShowingOfText()
        {
            if (string.IsNullOrEmpty(_searchString) && _featureList.Count != _completeList.Count)
            {
                ShowingOfText = string.Format(TerraFlexStrings.ShowingSubsetOfFormsFormat(_featureList.Count, _completeList.Count));
            }
            else
            {
                ShowingOfText = "";
            }
        }

        /// <summary>
        /// Clears the count text because a search is active, then keeps only items whose entity
        /// contains the search text; no other filter is checked here.
        /// </summary>
        private List<FeatureListItem> StringFilterList(IEnumerable<FeatureListItem> featureList)
        {
            ShowingOfText = "";

            return featureList.Where(x => EntityFilter.EntityContainsString(x.Entity, _searchString)).ToList();
        }

        /// <summary>
        /// An order missing from _sortOrders gives index -1, and the list indexer then throws.
        /// </summary>
        public string GetDescriptionFromSortOrder(FeatureSortOrder sortOrder)
        {
            return _sortOrderDescriptions[_sortOrders.IndexOf(sortOrder)];
        }

        /// <summary>
        /// Same lookup in reverse; an unknown description also gives -1 and throws.
        /// </summary>
        public FeatureSortOrder GetSortOrderFromDescription(string sortOrderDescription)
        {
            return _sortOrders[_sortOrderDescriptions.IndexOf(sortOrderDescription)];
        }

        /// <summary>
        /// Compares entities by reference: the currently selected entity is deselected, any other
        /// entity becomes selected, and a null item clears the selection.
        /// </summary>
        public void ToggleItemSelection(FeatureListItem featureListItem)
        {
            var entity = featureListItem == null ? null : featureListItem.Entity;
            if (entity != null && entity == _applicationController.SelectedEntity)
            {
                _applicationController.SetSelectedEntity(null, this);
            }
            else
            {
                _applicationController.SetSelectedEntity(entity, this);
            }
        }

        /// <summary>
        /// Same branching as EditSelectEntity, but for the tapped row's entity.
        /// </summary>
        public void EditItem(FeatureListItem featureListItem)
        {
            if (EntityHelper.IsInspectionWithoutFeature(featureListItem.Entity))
            {
                ViewNavigator.ShowFormEdit(featureListItem.Entity.ID);
                return;
            }
            ViewNavigator.ShowFIInspectionList(featureListItem.Entity.ID);
        }

        /// <summary>
        /// Rebuilds everything from scratch. Lists stay empty when no job is open; otherwise layer
        /// names come from the project's definitions and items from the job's entities.
        /// </summary>
        private void LoadFeatureList()
        {
            bool hasThumbnails = false;
            _layerNames.Clear();
            _featureList.Clear();
            _completeList.Clear();

            if (_dataManager.CurrentJob != null)
            {
                foreach (var def in _dataManager.CurrentProject.EntityDefinitions)
                {
                    _layerNames.Add(def.Name);
                    // Stops asking once one definition has a thumbnail label; the result applies
                    // to every item created below.
                    if (!hasThumbnails)
                        hasThumbnails = EntityLabelHelper.EntityDefinitionHasThumbnailLabel(def);
                }

                foreach (Entity entity in _dataManager.CurrentJob.Entities)
                {
                    // The second argument is the item's position in the complete list at load
                    // time, before sorting.
                    if (IsFIItemShown(entity))
                        _completeList.Add(new FeatureListItem(entity, _completeList.Count, hasThumbnails));
                }
            }

            ProjectHasThumbnails = hasThumbnails;
            // Distances are refreshed while the visible list equals the complete list, then
            // sorting and filtering follow, so items carry current distances when sorted; with
            // _freshLoad set the pass covers every item.
            _featureList.AssignItems(_completeList);
            UpdateDistances();
            SortFeatureList();
            SetSelectedItem();
            // Based on the complete list, so a filter that hides every row does not count as
            // having no features.
            NoFeatures = _completeList.Count == 0;
        }

        /// <summary>
        /// Restores only for the same job and when the selection is unchanged or now empty, e.g. a
        /// stored state for entity A is used if A or nothing is selected, not if B is. The static
        /// state is dropped either way, so it is used at most once.
        /// </summary>
        private void SetInitialScrollState()
        {
            _restoreListState = false;

            if (_featureListState != null)
            {
                if (_featureListState.JobId == GetCurrentJobId())
                {
                    var entityId = GetSelectedEntityId();
                    if (_featureListState.SelectedEntityId == entityId || entityId == Guid.Empty)
                    {
                        _restoreListState = true;
                        _savedListState = _featureListState.ListState;
                    }
                }

                _featureListState = null;
            }

            // Without a state to restore, the list scrolls to the selected entity instead.
            if (!_restoreListState && _applicationController.SelectedEntity != null)
            {
                SetScrollTargetToEntity(_applicationController.SelectedEntity);
            }
        }

        /// <summary>
        /// Only the complete list is sorted; FilterList rebuilds the visible list from it, which
        /// inherits the new order.
        /// </summary>
        private void SortFeatureList()
        {
            _completeList.Sort(new FeatureListComparer(SortOrder));
            FilterList();
        }

        private void applicationController_ProjectOpened(object sender, ObjectEventArgs e)
        {
            EntityFilter.LoadFeatureLayerHiddenIds();
        }

        private void applicationController_ProjectClosed(object sender, EventArgs e)
        {
            EntityFilter.HiddenLayerIDs.Clear();
        }

        /// <summary>
        /// A full reload with _freshLoad set, so distances are computed for every row of the new
        /// job.
        /// </summary>
        private void applicationController_JobOpened(object sender, ObjectEventArgs e)
        {
            _freshLoad = true;
            LoadFeatureList();
        }

        /// <summary>
        /// Both lists are emptied without a reload; layer names and filter state stay as they are.
        /// </summary>
        private void applicationController_JobClosed(object sender, EventArgs e)
        {
            _featureList.Clear();
            _completeList.Clear();
            NoFeatures = true;
        }

        /// <summary>
        /// The item's index is the complete list's current count, and its distance is computed
        /// before the shown check. Entities that are not shown leave both lists untouched.
        /// </summary>
        private void applicationController_EntityAdded(Entity entity)
        {
            var item = new FeatureListItem(entity, _completeList.Count, ProjectHasThumbnails);
            item.UpdateDistance(_positionSource);

            if (!IsFIItemShown(item.Entity))
            {
                return;
            }

            // A filtered-out entity goes only into the complete list, and the scroll target index
            // field is reset so no row is targeted.
            if (!EntityFilter.ShouldBeVisible(entity))
            {
                _scrollTargetIndex = -1;
            }
            else
            {
                InsertItemIntoFeatureList(item);
            }

            var comparer = new FeatureListComparer(SortOrder);
            // Stops at the first item that compares greater than or equal, so a new item goes
            // before equal ones, e.g. keys 1,3,3,5 with new key 3 insert at index 1. The scan is
            // linear.
            int i = 0;
            for (; i < _completeList.Count; i++)
            {
                if (comparer.Compare(_completeList[i], item) >= 0)
                    break;
            }
            _completeList.Insert(i, item);

            NoFeatures = false;
            UpdateShowingOfText();
        }

        /// <summary>
        /// Uses the same placement rule on the visible list. The scroll fields are set directly,
        /// without notifications, before the insert, so they already point at the new row when the
        /// collection raises its change.
        /// </summary>
        private void InsertItemIntoFeatureList(FeatureListItem item)
        {
            var comparer = new FeatureListComparer(SortOrder);
            int i = 0;
            for (; i < _featureList.Count; i++)
            {
                if (comparer.Compare(_featureList[i], item) >= 0)
                    break;
            }

            _scrollTargetIndex = i;
            _scrollTargetItem = item;
            FeatureList.Insert(i, item);
        }

        /// <summary>
        /// Only entities that are not new refresh their row; SingleOrDefault throws if two items
        /// share an ID, so IDs must be unique in the complete list.
        /// </summary>
        private void applicationController_EntityCancelled(Entity entity, bool isNew)
        {
            if (!isNew)
            {
                var item = _completeList.SingleOrDefault(i => i.Entity.ID == entity.ID);
                if (item != null)
                {
                    item.UpdateAll();
                }
            }
        }

        /// <summary>
        /// When the changed entity has no row and is not a feature, the row of its feature is
        /// refreshed instead, and visibility is then judged on that feature.
        /// </summary>
        private void applicationController_EntityChanged(Entity entity)
        {
            var item = _completeList.SingleOrDefault(i => i.Entity.ID == entity.ID);
            if (item == null && !EntityHelper.IsFIFeature(entity))
            {
                // see if the item's feature is in the list
                var featureEntity = EntityHelper.GetFeature(entity);
                item = _completeList.SingleOrDefault(i => i.Entity.ID == featureEntity.ID);
                if (item != null)
                    entity = featureEntity;
            }

            // A refreshed row that now passes the filter is added to the visible list if missing;
            // one that no longer passes is removed. Rows in the complete list are never removed
            // here.
            if (item != null)
            {
                item.UpdateAll();
                if (EntityFilter.ShouldBeVisible(entity) && IsFIItemShown(item.Entity))
                {
                    if (!_featureList.Contains(item))
                        InsertItemIntoFeatureList(item);
                }
                else
                {
                    _featureList.Remove(item);
                }

                UpdateShowingOfText();
            }
        }

        /// <summary>
        /// Detaching from the old source before swapping keeps it from calling in later, and leaves
        /// Cleanup detaching from the source that is current.
        /// </summary>
        private void applicationController_PositionSourceChanged(object sender, EventArgs e)
        {
            _positionSource.NewPosition -= positionSource_NewPosition;
            _positionSource.ReceivingPositionsChanged -= positionSource_ReceivingPositionsChanged;

            _positionSource = _applicationController.PositionSource;

            _positionSource.NewPosition += positionSource_NewPosition;
            _positionSource.ReceivingPositionsChanged += positionSource_ReceivingPositionsChanged;
        }

        /// <summary>
        /// Item flags are always updated. The scroll target moves only when another requester made
        /// a non-null selection, so picking a row here does not scroll the list.
        /// </summary>
        private void applicationController_SelectedEntityChanged(Entity entity, object requester)
        {
            SetSelectedItem();
            if (requester != this && entity != null)
            {
                SetScrollTargetToEntity(entity);
            }
        }

        /// <summary>
        /// Walks the complete list, not the visible one, comparing by reference; a selected entity
        /// that is filtered out still gets its flag set, and no match leaves SelectedItem null.
        /// </summary>
        private void SetSelectedItem()
        {
            var entity = _applicationController.SelectedEntity;
            FeatureListItem selectedItem = null;
            foreach (var item in _completeList)
            {
                item.IsSelected = item.Entity == entity;
                if (item.IsSelected)
                    selectedItem = item;
            }
            SelectedItem = selectedItem;
        }

        /// <summary>
        /// A null entity clears both targets. Rows are matched by ID in the visible list; if none
        /// matches, i equals the count and the previous target is kept.
        /// </summary>
        private void SetScrollTargetToEntity(Entity entity)
        {
            if (entity == null)
            {
                ScrollTargetItem = null;
                ScrollTargetIndex = -1;
                return;
            }

            // search for the item of the entity
            int i = 0;
            foreach (var featureListItem in FeatureList)
            {
                if (featureListItem.Entity.ID == entity.ID)
                    break;
                i++;
            }

            // if an item to scroll to was found
            if (i != FeatureList.Count)
            {
                ScrollTargetItem = FeatureList[i];
                ScrollTargetIndex = i;
            }
        }

        /// <summary>
        /// Only refreshes when updates are not deferred.
        /// </summary>
        private void positionSource_NewPosition(GnssPosition position)
        {
            if (!_deferUpdates)
            {
                UpdateDistances();
            }
        }

        /// <summary>
        /// Only visible rows get the new flag; items currently filtered out keep their previous
        /// value.
        /// </summary>
        private void positionSource_ReceivingPositionsChanged(bool receivingPositions)
        {
            foreach (var featureListItem in FeatureList)
            {
                featureListItem.DistanceIsEnabled = receivingPositions;
            }
        }

        private void navigationController_NavigationInfoChanged(NavigationInfo navigationInfo)
        {
            UpdateNavigationInfo(navigationInfo);
        }

        /// <summary>
        /// A NaN distance gives empty text, which in turn hides navigation. The arrow gets NaN when
        /// the turn is NaN or the info is invalid; otherwise radians become degrees, e.g. a turn of
        /// π/2 gives 90.
        /// </summary>
        private void UpdateNavigationInfo(NavigationInfo navigationInfo)
        {
            NavigationDistanceText = double.IsNaN(navigationInfo.Distance) ? "" : DistanceFormatter.FormatDistance(navigationInfo.Distance);

            NavigationInfoIsValid = navigationInfo.IsValid;

            if (double.IsNaN(navigationInfo.Turn) || !NavigationInfoIsValid)
                NavigationArrowRotation = float.NaN;
            else
                NavigationArrowRotation = (float)(navigationInfo.Turn * Constants.DegreesPerRadian); // convert to degrees

            // check whether the edition supports it and we have a valid distance
            ShowNavigation = _applicationController.Edition.SupportsNavigation && !string.IsNullOrEmpty(NavigationDistanceText);
        }

        /// <summary>
        /// Lists of up to 100 rows are refreshed whole on each call. Larger ones get a fifth per
        /// call, continuing from the cursor, e.g. 250 rows refresh 50 per position and cycle in
        /// five positions. A fresh load covers everything once. An empty list gives a count of 0,
        /// so nothing is indexed.
        /// </summary>
        private void UpdateDistances()
        {
            int count = FeatureList.Count > 100 ? FeatureList.Count / 5 : FeatureList.Count;
            if (_freshLoad)
            {
                count = FeatureList.Count;
                _freshLoad = false;
            }

            for (var i = 0; i < count; i++)
            {
                // The wrap check runs inside the loop because the cursor can cross the end in the
                // middle of a slice.
                if (_lastDistanceIndex > FeatureList.Count - 1)
                    _lastDistanceIndex = 0;

                FeatureList[_lastDistanceIndex++].UpdateDistance(_positionSource);
            }
        }

        /// <summary>
        /// Guid.Empty when no job is open, so a stored state from a closed job matches only another
        /// empty ID.
        /// </summary>
        private Guid GetCurrentJobId()
        {
            var job = _applicationController.DataManager.CurrentJob;
            return job != null ? job.ID : Guid.Empty;
        }

        /// <summary>
        /// Guid.Empty when nothing is selected, which SetInitialScrollState accepts as compatible
        /// with any stored selection.
        /// </summary>
        private Guid GetSelectedEntityId()
        {
            var entity = _applicationController.SelectedEntity;
            return entity != null ? entity.ID : Guid.Empty;
        }

        /// <summary>
        /// Entities that are neither a feature nor an inspection without a feature never get a row.
        /// </summary>
        private bool IsFIItemShown(Entity entity)
        {
            if (EntityHelper.IsFIFeature(entity)) { return true; }
            if (EntityHelper.IsInspectionWithoutFeature(entity)) { return true; }
            return false;
        }
    }
}
