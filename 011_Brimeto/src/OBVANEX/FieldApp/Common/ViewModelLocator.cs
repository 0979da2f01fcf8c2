/*
 * Central lookup for the app's view models. String constants name each view, instance properties
 * let bindings fetch view models through Services.Get, and the static GetViewModel<T> does the
 * same for code that has no locator instance. The static Initialize registers the main view models
 * with SimpleIoc.Default and then calls InitializeFieldInspector for the field-inspector ones.
 * Registration and lookup are written separately, so adding a view model means touching both.
 */
using System;

using CommonCore.ExtensionMethods;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {
        #region View Model Keys

        /// <summary>
        /// Views use these keys for construction, for example TutorialViewModel passes
        /// TutorialViewKey to its base. Some values differ from the constant name:
        /// GnssStatusViewKey is "GnssView" and ReceiverListViewKey is "ReceiversView". Refer to the
        /// constant rather than retyping the string.
        /// </summary>
        public const string AboutViewKey = "AboutView";
        public const string AntennaSettingsViewKey = "AntennaSettingsView";
        public const string BluetoothDevicesViewKey = "BluetoothDevicesView";
        public const string DeveloperTestingViewKey = "DeveloperTestingView";
        public const string DrawViewKey = "DrawView";
        public const string FeatureListViewKey = "FeatureListView";
        public const string FeatureTypesListViewKey = "FeatureTypesListView";
        public const string FormViewKey = "FormView";
        public const string GnssStatusViewKey = "GnssView";
        public const string HomeViewKey = "HomeView";
        public const string ImageReviewViewKey = "ImageReviewView";
        public const string JobDetailViewKey = "JobDetailView";
        public const string JobListViewKey = "JobListView";
        public const string LeafletMapCaptureViewKey = "LeafletMapCaptureView";
        public const string LeafletMapViewKey = "LeafletMapView";
        public const string ListViewKey = "ListView";
        public const string LoginViewKey = "LoginView";
        public const string ProjectListViewKey = "ProjectListView";
        public const string ReceiverListViewKey = "ReceiversView";
        public const string RocMapViewKey = "RocMapView";
        public const string RtxSubscriptionViewKey = "RtxSubscriptionView";
        public const string SensorViewKey = "SensorView";
        public const string SensorMenuViewKey = "SensorMenuView";
        public const string SensorSettingsViewKey = "SensorSettingsView";
        public const string SettingsViewKey = "SettingsView";
        public const string SlidingMenuViewKey = "SlidingMenuView";
        public const string StartupViewKey = "StartupView";
        public const string TutorialViewKey = "TutorialView";

        /// <summary>
        /// Keys for the field-inspector screens; their values drop the underscore, so
        /// FI_LoginViewKey is "FILoginView".
        /// </summary>
        public const string FI_LoginViewKey = "FILoginView";
        public const string FI_HomeViewKey = "FIHomeView";
        public const string FI_InspectionListViewKey = "FIInspectionListView";
        public const string FI_SubInspectionViewKey = "FISubInspectionView";

        #endregion

        #region View Model Access

        /// <summary>
        /// Each getter calls Services.Get on every read and keeps nothing itself, so whatever
        /// instance Services.Get returns at that moment is what the binding sees.
        /// </summary>
        public AboutViewModel AboutViewModel { get { return Services.Get<AboutViewModel>(); } }

        public AntennaSettingsViewModel AntennaSettingsViewModel { get { return Services.Get<AntennaSettingsViewModel>(); } }

        public DeveloperTestingViewModel DeveloperTestingViewModel { get { return Services.Get<DeveloperTestingViewModel>(); } }

        public FeatureListViewModel FeatureListViewModel { get { return Services.Get<FeatureListViewModel>(); } }

        public FeatureTypesListViewModel FeatureTypesListViewModel { get { return Services.Get<FeatureTypesListViewModel>(); } }

        /// <summary>
        /// Unlike the other getters, this one passes a new Guid string as the key on each read, so
        /// no two reads ever ask for the same key.
        /// </summary>
        public FormViewModel FormViewModel { get { return Services.Get<FormViewModel>(Guid.NewGuid().ToString()); } }

        public GnssStatusViewModel GnssStatusViewModel { get { return Services.Get<GnssStatusViewModel>(); } }

        public HomeViewModel HomeViewModel { get { return Services.Get<HomeViewModel>(); } }

        public JobListViewModel JobListViewModel { get { return Services.Get<JobListViewModel>(); } }

        public JobDetailViewModel JobDetailViewModel { get { return Services.Get<JobDetailViewModel>(); } }

        public LoginViewModel LoginViewModel { get { return Services.Get<LoginViewModel>(); } }

        public ProjectListViewModel ProjectListViewModel { get { return Services.Get<ProjectListViewModel>(); } }

        public SettingsViewModel SettingsViewModel { get { return Services.Get<SettingsViewModel>(); } }

        public RtxSubscriptionViewModel RtxSubscriptionViewModel { get { return Services.Get<RtxSubscriptionViewModel>(); } }

        public ReceiverListViewModel ReceiverListViewModel { get { return Services.Get<ReceiverListViewModel>(); } }

        public DrawViewModel DrawViewModel { get { return Services.Get<DrawViewModel>(); } }

        public ImageReviewViewModel ImageReviewViewModel { get { return Services.Get<ImageReviewViewModel>(); } }

        public LeafletMapCaptureViewModel LeafletMapCaptureViewModel { get { return Services.Get<LeafletMapCaptureViewModel>(); } }

        public LeafletMapViewModel LeafletMapViewModel { get { return Services.Get<LeafletMapViewModel>(); } }

        public TutorialViewModel TutorialViewModel { get { return Services.Get<TutorialViewModel>(); } }

        public FILoginViewModel FILoginViewModel { get { return Services.Get<FILoginViewModel>(); } }

        public FIHomeViewModel FIHomeViewModel { get { return Services.Get<FIHomeViewModel>(); } }

        public FIInspectionListViewModel FIInspectionListViewModel { get { return Services.Get<FIInspectionListViewModel>(); } }

        public FISubInspectionViewModel FISubInspectionViewModel { get { return Services.Get<FISubInspectionViewModel>(); } }

        #endregion

        /// <summary>
        /// Static counterpart to the properties for callers without a locator instance; T has no
        /// constraint, so the compiler accepts any type, registered or not.
        /// </summary>
        public static T GetViewModel<T>()
        {
            return Services.Get<T>();
        }

        /// <summary>
        /// Registers all the view models with the SimpleIoC container.
        /// </summary>
        public static void Initialize()
        {
            // A new view model needs a Register call here as well as a getter above, because the
            // two lists are kept by hand.
            SimpleIoc ioc = SimpleIoc.Default;

            // Register<T>() with no factory lets SimpleIoc build the class itself, choosing its
            // constructor when the type is first resolved rather than at registration.
            ioc.Register<AboutViewModel>();
            ioc.Register<AntennaSettingsViewModel>();
            ioc.Register<DeveloperTestingViewModel>();
            ioc.Register<FeatureListViewModel>();
            ioc.Register<FeatureTypesListViewModel>();
            ioc.Register<FormViewModel>();
            ioc.Register<GnssStatusViewModel>();
            ioc.Register<HomeViewModel>();
            ioc.Register<JobListViewModel>();
            ioc.Register<JobDetailViewModel>();
            ioc.Register<LoginViewModel>();
            ioc.Register<ProjectListViewModel>();
            ioc.Register<RtxSubscriptionViewModel>();
            ioc.Register<SettingsViewModel>();
            ioc.Register<DrawViewModel>();
            ioc.Register<ReceiverListViewModel>();
            ioc.Register<ImageReviewViewModel>();
            ioc.Register<LeafletMapViewModel>();
            ioc.Register<LeafletMapCaptureViewModel>();
            ioc.Register<LeafletMapViewModel>();
            ioc.Register<TutorialViewModel>();

            // Called last, so the four field-inspector view models are registered every time
            // Initialize runs, after the main ones.
            InitializeFieldInspector();
        }

        /// <summary>
        /// Uses the same default container as Initialize, so registrations from both methods end up
        /// in one place; it can also be called on its own to register only these four.
        /// </summary>
        public static void InitializeFieldInspector()
        {
            SimpleIoc ioc = SimpleIoc.Default;

            ioc.Register<FILoginViewModel>();
            ioc.Register<FIHomeViewModel>();
            ioc.Register<FIInspectionListViewModel>();
            ioc.Register<FISubInspectionViewModel>();
        }
    }
}
