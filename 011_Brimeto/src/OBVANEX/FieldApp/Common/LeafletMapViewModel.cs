/*
 * Backs a map screen by turning events from the shared MapModel (feature select, click, deselect,
 * filter ratio) and from the navigation controller (distance and turn) into bindable properties.
 * Selecting a feature looks up its Entity in the current job and wraps it in a FeatureListItem,
 * whose layer name, labels and thumbnail data are re-exposed through the IFeatureListItem region.
 * Initialize subscribes the handlers and pulls the current navigation info once, so the arrow and
 * distance are filled from the start. Cleanup detaches the same handlers before the base cleanup.
 * The edit command opens either an inspection list or a form editor for the application's selected
 * entity.
 */
using System;
using Brimeto.OBVANEX.FieldApp.Maps;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CollectionHelpers;
using Brimeto.MGISSDK.Data.Field;
using Brimeto.OBVANEX.Resources;
using Brimeto.OBVANEX.FieldApp.Tasks;
using Brimeto.OBVANEX.FieldApp.Common.Adapters.Android;
using Brimeto.OBVANEX.FieldApp.Common.Utilities;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using Brimeto.MGISSDK.Data.Field.Queries;
using Brimeto.MGISSDK.Utilities;


namespace Brimeto.OBVANEX.FieldApp.Common
{
	public class LeafletMapViewModel : ViewModelBaseEx
	{
		private readonly ApplicationController _applicationController = ApplicationController.Instance;
		private readonly NavigationController _navigationController = ApplicationController.Instance.NavigationController;
		private FeatureListItem _featureListItem;
		private bool _showNavigation;
		/// <summary>
		/// NaN means no arrow direction; UpdateNavigationInfo sets it back to NaN whenever the turn
		/// is unknown or the info is invalid.
		/// </summary>
		private float _navigationArrowRotation = float.NaN;
		private bool _navigationInfoIsValid;
		private string _navigationDistanceText = string.Empty;
		private RelayCommand _editSelectEntityCommand;
		private bool _isItemSelected;
		private string _filterRatioString;
		/// <summary>
		/// Starts hidden, so no subset message appears until a ratio arrives in which fewer items
		/// are shown than the total.
		/// </summary>
		private bool _filterRatioHidden = true;

		/// <summary>
		/// The container uses this constructor; the keyed overload lets subclasses such as
		/// LeafletMapCaptureViewModel bind a different view name.
		/// </summary>
		[PreferredConstructor]
		public LeafletMapViewModel()
			: this("LeafletMapView")
		{
		}

		public LeafletMapViewModel(string key)
			: base(key)
		{
		}

		public override void Initialize(object data)
		{
			// MapModel returns the shared MapModel.Instance, so these handlers stay attached to it
			// until Cleanup removes them.
			MapModel.FeatureSelect += SelectFeature;
			MapModel.FeatureClick += Model_FeatureClick;
			MapModel.FeaturesDeselected += Model_FeaturesDeselected;
			MapModel.FilteredRatioChanged += Model_FilteredRatioChanged;

			_navigationController.NavigationInfoChanged += navigationController_NavigationInfoChanged;
			// Pulls the current state once so the display is filled before the first
			// NavigationInfoChanged event arrives.
			UpdateNavigationInfo(_navigationController.NavigationInfo);
		}

		public override void Cleanup()
		{
			MapModel.FeatureSelect -= SelectFeature;
			MapModel.FeatureClick -= Model_FeatureClick;
			MapModel.FeaturesDeselected -= Model_FeaturesDeselected;
			MapModel.FilteredRatioChanged -= Model_FilteredRatioChanged;
			_navigationController.NavigationInfoChanged -= navigationController_NavigationInfoChanged;
			base.Cleanup();
		}

		public MapModel MapModel
		{
			get
			{
				return MapModel.Instance;
			}
		}

		public RelayCommand EditSelectEntityCommand
		{
			get
			{
				if (_editSelectEntityCommand == null)
				{
					// Created on first read and then reused, so every binding gets the same
					// command instance.
					_editSelectEntityCommand = new RelayCommand(this.EditSelectEntity);
				}
				return _editSelectEntityCommand;
			}
		}

		public void EditSelectEntity()
		{
			// Acts on the application-wide SelectedEntity, not on _featureListItem; FI features
			// open the inspection list, all others open the form editor, both keyed by entity ID.
			if (EntityHelper.IsFIFeature(_applicationController.SelectedEntity))
			{
				ViewNavigator.ShowFIInspectionList(_applicationController.SelectedEntity.ID);
			}
			else
			{
				ViewNavigator.ShowFormEdit(_applicationController.SelectedEntity.ID);
			}
		}

		public void SelectFeature(Guid featureId)
		{
			Entity entity =
				ApplicationController.Instance.DataManager.CurrentJob.GetEntity(featureId);

			// No item is built when GetEntity returns null; IsItemSelected then reports false
			// and the property getters below see a null _featureListItem.
			_featureListItem = entity == null ? null : new FeatureListItem(entity, 0, true);
			IsItemSelected = entity != null;
			// Pushes the new item's values to the view and tells MapModel which item is now
			// selected.
			RaiseAllProperties();
		}

		public bool IsItemSelected
		{
			get { return _isItemSelected; }
			set { Set(() => IsItemSelected, ref _isItemSelected, value); }
		}

		public bool ShowNavigation
		{
			get { return _showNavigation; }
			set { Set(() => ShowNavigation, ref _showNavigation, value); }
		}

		public string FilterRatioString
		{
			get { return _filterRatioString; }
			set { Set(() => FilterRatioString, ref _filterRatioString, value); }
		}

		public bool FilterRatioHidden
		{
			get { return _filterRatioHidden; }
			set { Set(() => FilterRatioHidden, ref _filterRatioHidden, value); }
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

		void Model_FeatureClick(MapFeature feature)
		{
			// A click takes the same path as a select event, keyed by the feature's ID.
			SelectFeature(feature.FeatureId);
		}

		void Model_FeaturesDeselected()
		{
			// With the item cleared, every IFeatureListItem getter returns null or false once
			// RaiseAllProperties runs.
			_featureListItem = null;
			IsItemSelected = false;
			RaiseAllProperties();
		}

		void Model_FilteredRatioChanged(Ratio<int> ratio)
		{
			// Example: Of 12 with Total 40 shows the formatted subset message, while Of 40 with
			// Total 40 hides it; FilterRatioString keeps its old text while hidden.
			if(ratio.Of != ratio.Total)
			{
				FilterRatioHidden = false;
				FilterRatioString = TerraFlexStrings.ShowingSubsetOfFormsFormat(ratio.Of, ratio.Total);
			}
			else
			{
				FilterRatioHidden = true;
			}
		}

		void navigationController_NavigationInfoChanged(NavigationInfo navigationInfo)
		{
			UpdateNavigationInfo(navigationInfo);
		}

		void UpdateNavigationInfo(NavigationInfo navigationInfo)
		{
			// A NaN distance becomes an empty string, which later makes ShowNavigation false.
			NavigationDistanceText = double.IsNaN(navigationInfo.Distance) ? "" : DistanceFormatter.FormatDistance(navigationInfo.Distance);
			NavigationInfoIsValid = navigationInfo.IsValid;

			// Reads the NavigationInfoIsValid property assigned just above, so validity has to be
			// set before this test.
			if (double.IsNaN(navigationInfo.Turn) || !NavigationInfoIsValid)
			{
				NavigationArrowRotation = float.NaN;
			}
			else
			{
				// Turn is in radians; DegreesPerRadian is 180/pi, so a turn of 1.5708 gives about 90
				// degrees.
				NavigationArrowRotation = (float) (Constants.DegreesPerRadian * navigationInfo.Turn);
			}

			// Navigation is shown only when the edition supports it and a distance string was
			// produced.
			ShowNavigation = _applicationController.Edition.SupportsNavigation && !string.IsNullOrEmpty(NavigationDistanceText);
		}

		/// <summary>
		/// Raises change notices by name for the IFeatureListItem properties below, then forwards
		/// the item, possibly null, to MapModel.RaiseFeatureSelected; the strings have to match the
		/// property names exactly.
		/// </summary>
		private void RaiseAllProperties()
		{
			RaisePropertyChanged("Layer");
			RaisePropertyChanged("Label1");
			RaisePropertyChanged("Label2");
			RaisePropertyChanged("FeatureImageData");
			RaisePropertyChanged("ImageFilename");
			RaisePropertyChanged("ShowThumbnail");
			MapModel.RaiseFeatureSelected(_featureListItem);
		}

		#region IFeatureListItem
		public string Layer
		{
			get { return _featureListItem == null ? null : _featureListItem.Entity.Definition.Name; }
		}

		public string Label1
		{
			get { return _featureListItem == null ? null : _featureListItem.Label1; }
		}

		public string Label2
		{
			get { return _featureListItem == null ? null : _featureListItem.Label2; }
		}

		public FeatureImageData FeatureImageData
		{
			get { return _featureListItem == null ? null : _featureListItem.FeatureImageData; }
		}

		public string ImageFilename
		{
			get { return _featureListItem == null ? null : _featureListItem.ImageFilename; }
		}

		public bool ShowThumbnail
		{
			get { return _featureListItem != null && _featureListItem.ShowThumbnail; }
		}

		/// <summary>
		/// Always true, so it is not among the names RaiseAllProperties raises.
		/// </summary>
		public bool IsSelected
		{
			get
			{
				return true;
			}
		}
		#endregion
	}

	/// <summary>
	/// Same behavior, bound to the LeafletMapCaptureView key.
	/// </summary>
	public class LeafletMapCaptureViewModel : LeafletMapViewModel
	{
		public LeafletMapCaptureViewModel() : base("LeafletMapCaptureView") { }
	}
}
