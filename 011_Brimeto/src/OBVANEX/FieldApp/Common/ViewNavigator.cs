/*
 * Maps each screen of the app to a string key and asks the INavigationService registered with
 * Services to go there, adding a parameter where the target needs one. The service is resolved
 * again on every call, so this class holds no navigation state of its own. Login and home pick one
 * of two keys from ApplicationController.Instance.IsDeviceSession at the moment of the call. The
 * form and inspection views get a data object built fresh for each call, the job detail gets the
 * job's Guid, and GNSS status gets the name of the view it came from, which may be null.
 */
using System;
using GalaSoft.MvvmLight.Views;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	/// <summary>
	/// Shows the app's views through the host's INavigationService: each view is named by its key
	/// in ViewModelLocator and handed the data its view model's Initialize takes.
	/// </summary>
	public static class ViewNavigator
	{
		// The view keys, as ViewModelLocator names them.
		private const string AboutViewKey = "AboutView";
		/// <summary>
		/// Navigation matches the key's value, not the constant's name: GnssStatusViewKey sends
		/// "GnssView", and the FI_ keys send names without the underscore.
		/// </summary>
		private const string AntennaSettingsViewKey = "AntennaSettingsView";
		private const string FI_HomeViewKey = "FIHomeView";
		private const string FI_LoginViewKey = "FILoginView";
		private const string FI_InspectionListViewKey = "FIInspectionListView";
		private const string FI_SubInspectionViewKey = "FISubInspectionView";
		private const string FeatureListViewKey = "FeatureListView";
		private const string FeatureTypesListViewKey = "FeatureTypesListView";
		private const string FormViewKey = "FormView";
		private const string GnssStatusViewKey = "GnssView";
		private const string HomeViewKey = "HomeView";
		private const string JobDetailViewKey = "JobDetailView";
		private const string JobListViewKey = "JobListView";
		private const string LeafletMapViewKey = "LeafletMapView";
		private const string LoginViewKey = "LoginView";
		private const string ProjectListViewKey = "ProjectListView";
		private const string RtxSubscriptionViewKey = "RtxSubscriptionView";
		private const string SettingsViewKey = "SettingsView";

		/// <summary>
		/// Services.Get runs on each access and nothing is cached, so a call always uses whatever
		/// INavigationService is registered at that moment.
		/// </summary>
		private static INavigationService NavigationService
		{
			get { return Services.Get<INavigationService>(); }
		}

		public static void GoBack()
		{
			NavigationService.GoBack();
		}

		/// <summary>
		/// The sign-in of the session: the inspector's for a device sign-in, else the user's.
		/// </summary>
		public static void ShowLogin()
		{
			// IsDeviceSession is read on each call, so the same method can lead to a different
			// view once the kind of session changes.
			NavigationService.NavigateTo(ApplicationController.Instance.IsDeviceSession ? FI_LoginViewKey : LoginViewKey);
		}

		/// <summary>
		/// The home of the session: the inspector's for a device sign-in, else the user's.
		/// </summary>
		public static void ShowHome()
		{
			NavigationService.NavigateTo(ApplicationController.Instance.IsDeviceSession ? FI_HomeViewKey : HomeViewKey);
		}

		public static void ShowAbout()
		{
			NavigationService.NavigateTo(AboutViewKey);
		}

		public static void ShowSettings()
		{
			NavigationService.NavigateTo(SettingsViewKey);
		}

		public static void ShowAntennaSettings()
		{
			NavigationService.NavigateTo(AntennaSettingsViewKey);
		}

		public static void ShowRtxSubscription()
		{
			NavigationService.NavigateTo(RtxSubscriptionViewKey);
		}

		public static void ShowProjectList()
		{
			NavigationService.NavigateTo(ProjectListViewKey);
		}

		public static void ShowJobList()
		{
			NavigationService.NavigateTo(JobListViewKey);
		}

		public static void ShowJobDetail(Guid jobId)
		{
			// Only the job's Guid goes to the view as the navigation parameter.
			NavigationService.NavigateTo(JobDetailViewKey, jobId);
		}

		public static void ShowFeatureList()
		{
			NavigationService.NavigateTo(FeatureListViewKey);
		}

		public static void ShowFeatureTypesList()
		{
			NavigationService.NavigateTo(FeatureTypesListViewKey);
		}

		public static void ShowMap()
		{
			NavigationService.NavigateTo(LeafletMapViewKey);
		}

		public static void ShowGnssStatus()
		{
			// Passes null as the previous view, so the GNSS status view is given no name to return
			// by.
			ShowGnssStatus(null);
		}

		/// <summary>
		/// The name of the view the GNSS status is shown from, for its way back.
		/// </summary>
		public static void ShowGnssStatus(string previousView)
		{
			NavigationService.NavigateTo(GnssStatusViewKey, previousView);
		}

		public static void ShowFormCreate(Guid entityDefinitionId, Guid parentEntityId, Guid parentRelationshipDefId)
		{
			// With Create set to true, the Guid is an entity definition to create from, and the
			// parent entity and relationship definition say where the new entity attaches. Edit
			// and read-only instead pass an existing entity's Guid and leave Create false.
			NavigationService.NavigateTo(FormViewKey, new FormViewModelData { Create = true, Guid = entityDefinitionId, ParentEntityId = parentEntityId, ParentRelationshipDefId = parentRelationshipDefId });
		}

		public static void ShowFormEdit(Guid entityId)
		{
			NavigationService.NavigateTo(FormViewKey, new FormViewModelData { Guid = entityId });
		}

		public static void ShowFormReadOnly(Guid entityId)
		{
			// Same as ShowFormEdit except that IsReadOnly is set.
			NavigationService.NavigateTo(FormViewKey, new FormViewModelData { Guid = entityId, IsReadOnly = true });
		}

		public static void ShowFIInspectionList(Guid featureEntityId)
		{
			// The view gets its own data type, whose Guid is the feature entity passed in.
			NavigationService.NavigateTo(FI_InspectionListViewKey, new FIInspectionListViewModelData { Guid = featureEntityId });
		}

		public static void ShowSubInspectionCreate(Guid entityDefinitionId, Guid parentEntityId, Guid parentRelationshipDefId)
		{
			// Takes the same FormViewModelData fields as ShowFormCreate but sends them to the
			// sub-inspection view.
			NavigationService.NavigateTo(FI_SubInspectionViewKey, new FormViewModelData { Create = true, Guid = entityDefinitionId, ParentEntityId = parentEntityId, ParentRelationshipDefId = parentRelationshipDefId });
		}

		public static void ShowSubInspectionEdit(Guid entityId)
		{
			// Like ShowFormEdit, leaving Create false, but for the sub-inspection view.
			NavigationService.NavigateTo(FI_SubInspectionViewKey, new FormViewModelData { Guid = entityId });
		}
	}
}
