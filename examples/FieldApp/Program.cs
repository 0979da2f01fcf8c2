// The start of the field app on a desktop: it does the Android host's part (settings store, host
// services, the app's boot) and shows every view in one console view that reads typed or piped
// lines. The screens' logic is the app's own, in its view models.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.FieldApp.Common;
using Brimeto.OBVANEX.FieldApp.Maps;
using Brimeto.Penmap.Core.Model.Interfaces;
using Brimeto.Penmap.Core.Utils;
using Brimeto.Penmap.Core.Utils.Interfaces;
using Brimeto.Penmap.DependencyInjection;
using Brimeto.Penmap.IFolderProvider;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;

namespace FieldApp
{
    public static class Program
    {
        /// <summary>
        /// The view model of each view the console view shows, by view key; ViewModelLocator.Initialize
        /// registers them.
        /// </summary>
        internal static readonly Dictionary<string, Type> ViewModels = new Dictionary<string, Type>
        {
            { "LoginView", typeof(LoginViewModel) },
            { "FILoginView", typeof(FILoginViewModel) },
            { "HomeView", typeof(HomeViewModel) },
            { "ReceiversView", typeof(ReceiverListViewModel) },
            { "GnssView", typeof(GnssStatusViewModel) },
            { "SettingsView", typeof(SettingsViewModel) },
            { "AntennaSettingsView", typeof(AntennaSettingsViewModel) },
            { "RtxSubscriptionView", typeof(RtxSubscriptionViewModel) },
            { "TutorialView", typeof(TutorialViewModel) },
            { "ProjectListView", typeof(ProjectListViewModel) },
            { "JobListView", typeof(JobListViewModel) },
            { "JobDetailView", typeof(JobDetailViewModel) },
            { "AboutView", typeof(AboutViewModel) },
            { "FeatureTypesListView", typeof(FeatureTypesListViewModel) },
            { "FormView", typeof(FormViewModel) },
            { "FeatureListView", typeof(FeatureListViewModel) },
            { "FIHomeView", typeof(FIHomeViewModel) },
            { "FIInspectionListView", typeof(FIInspectionListViewModel) },
            { "FISubInspectionView", typeof(FISubInspectionViewModel) },
            { "LeafletMapView", typeof(LeafletMapViewModel) },
            { "LeafletMapCaptureView", typeof(LeafletMapCaptureViewModel) },
            { "DeveloperTestingView", typeof(DeveloperTestingViewModel) },
        };

        /// <summary>
        /// FieldApp [--data FOLDER] [--server SCHEME://HOST:PORT] [--inspector] [--receiver ID]: the
        /// data, log and settings live in FOLDER (default ~/FieldApp); --server sets the server in the
        /// settings; --inspector starts at the inspector's sign-in; --receiver connects the puck of
        /// that identifier (a device of the stand-in's device file, $BLUETOOTH_DEVICES) unless the
        /// start already selected it as the stored receiver.
        /// </summary>
        public static int Main(string[] args)
        {
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "FieldApp");
            string server = null;
            bool inspector = false;
            string receiver = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else if (args[i] == "--server" && i + 1 < args.Length) server = args[++i];
                else if (args[i] == "--inspector") inspector = true;
                else if (args[i] == "--receiver" && i + 1 < args.Length) receiver = args[++i];
            }
            FieldAppHost host = FieldAppHost.Start(data, server, Console.In);
            Console.WriteLine("Commands: " + ConsoleView.Usage);
            DeviceInfo stored = SettingsManager.Instance.PositionSourceDeviceInfo;
            if (receiver != null && (stored == null || stored.Identifier != receiver))
                Services.Get<IPositionSourceSelector>().SelectBranelorPositionSource(new DeviceInfo { Identifier = receiver, Name = receiver });
            if (SignInRememberedUser(inspector))
                ViewNavigator.ShowHome();
            else if (inspector)
                host.View.NavigateTo("FILoginView");
            else
                ViewNavigator.ShowLogin();
            host.View.Run(host.MainThread, host.JavaScriptHost);
            host.Stop();
            return 0;
        }

        /// <summary>
        /// As the Android start-up: a user (or inspector device) who ticked "Remember me" is signed
        /// in again with the stored credentials; a warning is shown, a failure leaves the sign-in.
        /// </summary>
        public static bool SignInRememberedUser(bool inspector)
        {
            SettingsManager settings = SettingsManager.Instance;
            if (!settings.LoadLastUser || string.IsNullOrEmpty(settings.LastEnteredPassword))
                return false;
            LoginError error;
            bool signedIn = inspector
                ? ApplicationController.Instance.AuthenticateDevice(settings.LastEnteredPassword, settings.LastIndentificationText, out error)
                : ApplicationController.Instance.AuthenticateUser(settings.LastEnteredUserName, settings.LastEnteredPassword, out error);
            if (!signedIn)
                return false;
            if (error.IsWarning)
                Services.Get<IAlertService>().Show(error.Title, error.Message);
            ApplicationController.Instance.StartUserSession();
            return true;
        }
    }

    /// <summary>
    /// The host's part of the app's boot: log, settings, host services, the ApplicationController
    /// and the view models.
    /// </summary>
    public class FieldAppHost
    {
        public ConsoleMainThread MainThread { get; private set; }

        public ConsoleView View { get; private set; }

        public ConsoleJavaScriptHost JavaScriptHost { get; private set; }

        public ApplicationController ApplicationController { get; private set; }

        /// <param name="server">SCHEME://HOST:PORT of the server, written to the settings; null
        /// keeps the settings' server.</param>
        public static FieldAppHost Start(string data, string server, TextReader input)
        {
            Directory.CreateDirectory(data);

            Log.Instance = new FileLogger(Path.Combine(data, "Logs", "FieldApp.log"), FileLogger.OutputOptions.InfoEnabled | FileLogger.OutputOptions.WarnEnabled | FileLogger.OutputOptions.ErrorEnabled | FileLogger.OutputOptions.FatalEnabled);
            SettingsManager.Create(new FileSettingsStore(Path.Combine(data, "settings.txt")));
            if (server != null)
            {
                var uri = new Uri(server);
                SettingsManager.Instance.ServerScheme = uri.Scheme;
                SettingsManager.Instance.ServerPath = uri.Host;
                SettingsManager.Instance.ServerPort = uri.Port.ToString();
            }

            var mainThread = new ConsoleMainThread();
            var view = new ConsoleView(Program.ViewModels, input);
            var javaScriptHost = new ConsoleJavaScriptHost();
            SimpleIoc ioc = SimpleIoc.Default;
            ioc.Register<IMainThreadInvoker>(() => mainThread);
            ioc.Register<IAlertService>(() => new ConsoleAlertService(view));
            ioc.Register<ISystemInformation>(() => new ConsoleSystemInformation(data));
            ioc.Register<ICompass>(() => new NoCompass());
            ioc.Register<IHardwareIdentification>(() => new MachineIdentification());
            ioc.Register<INavigationService>(() => view);
            ioc.Register<IJavaScriptHost>(() => javaScriptHost);
            ioc.Register<IElementFactory>(() => new ElementFactory());
            var penmap = new PenmapSettings(Path.Combine(data, "Settings"));
            DependencyManager.Register<IFolderProvider>(penmap);
            DependencyManager.Register<IPenmap>(penmap);
            DependencyManager.Register<ITranslationManager>(new TranslationManager());

            var applicationController = new ApplicationController(data);
            applicationController.SetLocale(SettingsManager.Instance.Locale);
            Receivers.Start(ioc);
            // The map views' page: the console host prints its scripts; its size is a phone's.
            var mapModel = new MapModel { MapSize = new System.Drawing.Size(480, 640), MapClickTolerance = 10 };
            var leafletMap = new LeafletMap(javaScriptHost, mapModel);
            // The map view's part: the page is redrawn when the visible map caches change.
            mapModel.MapRedraw += (sender, e) => leafletMap.RedrawMap();
            ViewModelLocator.Initialize();
            Receivers.JoinBluetooth(ioc);

            return new FieldAppHost { MainThread = mainThread, View = view, JavaScriptHost = javaScriptHost, ApplicationController = applicationController };
        }

        /// <summary>
        /// Ends the app's threads.
        /// </summary>
        public void Stop()
        {
            ApplicationController.SyncManager.Dispose();
            ApplicationController.ConnectionMonitor.Dispose();
            ApplicationController.MapCacheDownloader.Dispose();
        }
    }
}
