/*
 * Drives the whole field app against a local server, one fresh setup per test. The constructor
 * copies the sample data into a temp folder and picks a free loopback port. It starts the server
 * with data exchange version "3.1", redirects the console into a lockable writer and boots the app
 * at sign-in. Tests make assertions on view models, on the current page key and on "ALERT" and
 * "VIEW" lines in the captured output. Because work is queued to the app's main thread, WaitFor
 * has to pump that queue while it polls. Dispose stops the app and server, restores the console
 * and deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using Brimeto.MGISSDK.Data.Common;
using Brimeto.MGISSDK.Data.Field;
using Brimeto.OBVANEX.Elements;
using Brimeto.OBVANEX.FieldApp.Common;
using Brimeto.OBVANEX.Resources;
using CloudServer;
using FieldApp;
using GalaSoft.MvvmLight.Ioc;
using Xunit;

namespace Brimeto.OBVANEX.FieldApp.Tests
{
    /// <summary>
    /// The field app as its start boots it (examples/FieldApp), against the cloud stand-in started
    /// on a free loopback port with a copy of its sample data. Confirmations are answered yes.
    /// </summary>
    public partial class FieldAppTests : IDisposable
    {
        private const string Advanced = "advanced.user@example.com";
        private const string Basic = "basic.user@example.com";
        /// <summary>
        /// Project and job IDs that the assertions look up in the sample data.
        /// </summary>
        private static readonly Guid WaterNetwork = new Guid("6f1f7a2e-0001-4c5e-9a10-000000000001");
        private static readonly Guid HydrantJob = new Guid("6f1f7a2e-0201-4c5e-9a10-000000000001");

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "FieldAppTests-" + Guid.NewGuid().ToString("N"));
        private readonly string _serverData;
        private readonly int _port;
        private readonly SharedWriter _output = new SharedWriter();
        /// <summary>
        /// The original console writer is kept so Dispose can put it back.
        /// </summary>
        private readonly TextWriter _console = Console.Out;
        private Server _server;
        private FieldAppHost _host;

        public FieldAppTests()
        {
            _serverData = Path.Combine(_folder, "server");
            // The server works on a copy under the test folder, so the files it writes, such as
            // CompletedJobs.txt and users.xml, can be read and thrown away.
            CloudServer.Program.CopyFolder(Path.Combine(Path.GetDirectoryName(typeof(FieldAppTests).Assembly.Location), "SampleData"), _serverData);
            // Binding to port 0 lets the OS choose a free port. The listener is stopped at once so
            // the server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            _port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            StartServer("3.1");

            // The console is redirected before the app boots, so output written during start-up is
            // captured too.
            Console.SetOut(_output);
            StartApp();
        }

        public void Dispose()
        {
            _host.Stop();
            _server.Dispose();
            Console.SetOut(_console);
            // A folder that cannot be removed yet is left in place rather than failing the test.
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }

        /// <summary>
        /// Boots the app over the test's data folder, at the sign-in.
        /// </summary>
        private void StartApp()
        {
            // SimpleIoc.Default is process-wide, and StartApp can run twice in one test, so
            // earlier registrations are dropped first.
            SimpleIoc.Default.Reset();
            // Twenty "yes" lines answer the app's confirmations, and the server URL carries the
            // port chosen in the constructor.
            _host = FieldAppHost.Start(Path.Combine(_folder, "app"), "http://127.0.0.1:" + _port, new StringReader(string.Join("\n", Enumerable.Repeat("yes", 20))));
            ViewNavigator.ShowLogin();
        }

        private void StartServer(string dataExchangeVersion)
        {
            _server = new Server(_serverData, _port, dataExchangeVersion);
            _server.Start();
        }

        private static T ViewModel<T>()
        {
            return Services.Get<T>();
        }

        private string View
        {
            get { return _host.View.CurrentPageKey; }
        }

        /// <summary>
        /// The console output: the app's threads write it while the test reads it.
        /// </summary>
        sealed class SharedWriter : StringWriter
        {
            /// <summary>
            /// These overrides lock the writer itself, the same object the tests lock before
            /// clearing it, so a clear never interleaves with a write.
            /// </summary>
            public override void Write(char value) { lock (this) base.Write(value); }
            public override void Write(string value) { lock (this) base.Write(value); }
            public override void Write(char[] buffer, int index, int count) { lock (this) base.Write(buffer, index, count); }
            public override string ToString() { lock (this) return base.ToString(); }
        }

        /// <summary>
        /// Runs the main thread's queued work until the condition holds.
        /// </summary>
        private void WaitFor(Func<bool> condition, int timeoutMs = 15000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                // On timeout the failure message includes the captured output.
                Assert.True(watch.ElapsedMilliseconds < timeoutMs, "Timed out; output:\n" + _output);
                // Queued main-thread work runs between checks, so a condition that depends on it
                // can become true on this thread.
                _host.MainThread.RunQueued(50);
            }
        }

        private void SignIn(string user, string password)
        {
            var login = ViewModel<LoginViewModel>();
            login.Username = user;
            login.Password = password;
            login.LoginCommand.Execute(null);
            // Sign-in is over once the progress dialog is gone and something has been written.
            // Then either the page has left LoginView, or an ALERT reports a failure that keeps it
            // there.
            WaitFor(() => login.ProgressDialogText == null && _output.ToString().Length > 0 && (View != "LoginView" || _output.ToString().Contains("ALERT")));
        }

        /// <summary>
        /// Signs in and runs the home view's start-up (what the home screen does when shown) until the
        /// first sync has completed.
        /// </summary>
        private HomeViewModel SignInAndSync(string user, string password)
        {
            SignIn(user, password);
            Assert.Equal("HomeView", View);
            var home = ViewModel<HomeViewModel>();
            // The start-up actions begin the first sync, which completes asynchronously.
            home.DoStartupActions();
            WaitFor(() => home.SyncState == SyncStates.Complete);
            return home;
        }

        [Fact]
        public void SignIn_ShowsHomeWithOrganizationAndEdition_ErrorsStayOnLogin_TrialIsRefused()
        {
            var login = ViewModel<LoginViewModel>();
            SignIn("", "x");
            Assert.True(login.UsernameInError);
            Assert.Equal("LoginView", View);

            SignIn(Advanced, "wrong");
            Assert.True(login.PasswordInError);
            Assert.Equal("LoginView", View);

            // The output is cleared under the writer's lock, so earlier ALERT lines cannot satisfy
            // the next wait.
            lock (_output) _output.GetStringBuilder().Clear();
            login.TrialCommand.Execute(null);
            WaitFor(() => _output.ToString().Contains("ALERT Failed to sign in"));
            // A refused trial prints both the sign-in failure and the trial mode alert, and the
            // page stays on sign-in.
            Assert.Contains("ALERT Trial mode", _output.ToString());
            Assert.Equal("LoginView", View);

            SignIn(Advanced, "advanced-pass");
            Assert.Equal("HomeView", View);
            var home = ViewModel<HomeViewModel>();
            Assert.Equal("Northwind Utilities", home.Organization);
            Assert.Equal(Advanced, home.User);
            Assert.True(home.JobsVisible);
            Assert.False(ApplicationController.Instance.TrialModeEnabled);
        }

        [Fact]
        public void InspectorSignIn_GoesToTheInspectorHome_LogOffReturnsToTheInspectorSignIn()
        {
            // The inspector sign-in page is reached by navigating to it directly.
            _host.View.NavigateTo("FILoginView");
            var login = ViewModel<FILoginViewModel>();
            login.ServerPath = "127.0.0.1";
            login.IdentificationText = "inspector-01";
            login.Password = "wrong";
            login.LoginCommand.Execute(null);
            WaitFor(() => _output.ToString().Contains("ALERT"));
            Assert.True(login.PasswordInError);

            login.Password = "inspect-pass";
            login.LoginCommand.Execute(null);
            // The app writes a VIEW line when it navigates, and that line marks the inspector
            // home.
            WaitFor(() => _output.ToString().Contains("VIEW FIHomeView"));
            Assert.True(ApplicationController.Instance.IsDeviceSession);
            // A device's own account is no trial: the home shows the device, not "Trial User".
            Assert.Equal("inspector-01", ViewModel<FIHomeViewModel>().User);

            ViewModel<FIHomeViewModel>().LogoutCommand.Execute(null);
            Assert.Equal("FILoginView", View);
        }

        [Fact]
        public void ProjectList_SelectingAProjectOpensItsDownloadedFormsAndJobs_BasicHidesJobs()
        {
            SignInAndSync(Advanced, "advanced-pass");
            Assert.Equal("ProjectListView", View);
            var projects = ViewModel<ProjectListViewModel>();
            Assert.Equal(2, projects.ProjectList.Count);

            projects.ItemSelected.Execute("Water Network");
            Assert.Equal("HomeView", View);
            DataManager dataManager = ApplicationController.Instance.DataManager;
            Assert.Equal(WaterNetwork, dataManager.CurrentProject.ID);
            // The entity definitions must come back in this order.
            Assert.Equal(new[] { "Hydrant", "Valve", "Pipe" }, dataManager.CurrentProject.EntityDefinitions.Select(d => d.Name));
            Assert.Equal(3, dataManager.CurrentProject.Jobs.Count);
            Assert.Equal(1, dataManager.CurrentProject.Jobs.Single(j => j.ID == HydrantJob).GetEntityCount());
            // The downloaded project is stored as Project.xml under the app folder, in a folder
            // named by the project id.
            Assert.True(File.Exists(Path.Combine(_folder, "app", "Data", "Projects", WaterNetwork.ToString(), "Project.xml")));
            Assert.True(ViewModel<HomeViewModel>().JobsVisible);

            var home = ViewModel<HomeViewModel>();
            home.LogoutCommand.Execute(null);
            Assert.Equal("LoginView", View);
            // A fresh basic sign-in on the same app shows no jobs, and the edition reports no job
            // support.
            home = SignInAndSync(Basic, "basic-pass");
            Assert.False(home.JobsVisible);
            Assert.False(ApplicationController.Instance.Edition.SupportsJobs);
        }

        [Fact]
        public void CompleteJob_RefusedInTrialMode_ElseSentAndRecordedByTheServer_TheListKeepsNoSelectionOfIt()
        {
            SignInAndSync(Advanced, "advanced-pass");
            ViewModel<ProjectListViewModel>().ItemSelected.Execute("Water Network");
            ViewModel<HomeViewModel>().ShowJobListCommand.Execute(null);
            Assert.Equal("JobListView", View);
            var jobs = ViewModel<JobListViewModel>();
            Assert.Equal(2, jobs.JobList.Count);
            jobs.ItemSelectedCommand.Execute(jobs.JobList.Single(j => j.Job.ID == HydrantJob));

            ViewNavigator.ShowJobDetail(HydrantJob);
            var detail = ViewModel<JobDetailViewModel>();
            // Trial mode is switched on the settings singleton between two runs of the same
            // command. The trial run is refused and does not mark the job for return.
            SettingsManager.Instance.TrialModeEnabled = true;
            detail.CompleteJobCommand.Execute(null);
            Assert.Contains("ALERT Trial mode", _output.ToString());
            Assert.False(ApplicationController.Instance.DataManager.CurrentProject.Jobs.Single(j => j.ID == HydrantJob).PendingReturn);

            SettingsManager.Instance.TrialModeEnabled = false;
            detail.CompleteJobCommand.Execute(null);
            string completed = Path.Combine(_serverData, "projects", WaterNetwork.ToString(), "CompletedJobs.txt");
            // The completion reaches the server asynchronously, so the test waits for the file the
            // server writes.
            WaitFor(() => File.Exists(completed));
            // The server's record starts with the job id followed by the user name.
            Assert.StartsWith(HydrantJob + " " + Advanced, File.ReadAllText(completed));
            XElement user = XDocument.Load(Path.Combine(_serverData, "users.xml")).Root.Elements("User").Single(u => (string)u.Attribute("Name") == Advanced);
            // The server also removes the job from the user's assignments in users.xml.
            Assert.DoesNotContain(user.Elements("Job"), j => (string)j.Attribute("ID") == HydrantJob.ToString());
            WaitFor(() => !ApplicationController.Instance.DataManager.CurrentProject.Jobs.Any(j => j.ID == HydrantJob));
            ViewModel<HomeViewModel>().ShowJobListCommand.Execute(null);
            // Once the job is gone from the project, the reopened list keeps no selection of it.
            Assert.Null(jobs.CurrentJobListItem);
        }

        [Fact]
        public void HomesCollectedFormCount_FollowsOpeningAJobAndRemovingForms()
        {
            var home = SignInAndSync(Advanced, "advanced-pass");
            ViewModel<ProjectListViewModel>().ItemSelected.Execute("Water Network");
            home.ShowJobListCommand.Execute(null);
            var jobs = ViewModel<JobListViewModel>();
            jobs.ItemSelectedCommand.Execute(jobs.JobList.Single(j => j.Job.ID == HydrantJob));
            Assert.Equal("1", home.CollectedFormCount);

            home.RemoveFormsCommand.Execute(null);
            // Removing forms runs behind a progress dialog, so the count is checked only after the
            // dialog closes.
            WaitFor(() => home.ProgressDialogText == null);
            Assert.Equal("0", home.CollectedFormCount);
        }

        [Fact]
        public void SyncFromHome_FetchesMapCaches_LosesTheServerAndRecovers_OldDataExchangeLogsOff()
        {
            Directory.CreateDirectory(Path.Combine(_serverData, "mapcaches"));
            using (var zip = new ZipArchive(File.Create(Path.Combine(_serverData, "mapcaches", "Vienna.zip")), ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry("Vienna.gpkg").Open()))
                writer.Write("tiles");
            // A download broken off earlier: the rest is asked for with a Range request.
            byte[] zipBytes = File.ReadAllBytes(Path.Combine(_serverData, "mapcaches", "Vienna.zip"));
            // The partial file holds the first half of the zip (integer division of its length),
            // already in the app's map cache folder before sign-in.
            File.WriteAllBytes(Path.Combine(ApplicationController.Instance.MapCacheFolder, "Vienna.zip"), zipBytes.Take(zipBytes.Length / 2).ToArray());
            var home = SignInAndSync(Advanced, "advanced-pass");
            Assert.Equal(0, ApplicationController.Instance.SyncManager.SyncCounts.UnsentEntityCount);
            string mapCache = Path.Combine(ApplicationController.Instance.MapCacheFolder, "Vienna.gpkg");
            WaitFor(() => File.Exists(mapCache) && MapCache.GetMapCaches(ApplicationController.Instance.DataManager).All(m => m.Downloaded));
            // The cache is unpacked from the zip, so the gpkg file holds the entry's text.
            Assert.Equal("tiles", File.ReadAllText(mapCache));

            // The sync must be idle before the server is stopped, so the next sync is the one that
            // fails.
            WaitFor(() => home.SyncState == SyncStates.Idle);
            _server.Dispose();
            home.SyncCommand.Execute(null);
            WaitFor(() => home.SyncState == SyncStates.ConnectionError);
            Assert.Equal(TerraFlexStrings.NotConnected, home.SyncStatusText);
            Assert.Equal(ConnectionStatus.NotConnected, ApplicationController.Instance.ConnectionMonitor.ConnectionStatus);

            StartServer("3.1");
            // Refreshing the connection monitor makes it see the restarted server before the next
            // sync is started.
            ApplicationController.Instance.ConnectionMonitor.Refresh();
            WaitFor(() => ApplicationController.Instance.ConnectionMonitor.ConnectionStatus == ConnectionStatus.ConnectedAuthorized);
            home.SyncCommand.Execute(null);
            WaitFor(() => home.SyncState == SyncStates.Complete);

            home.LogoutCommand.Execute(null);
            _server.Dispose();
            StartServer("2.9");
            SignIn(Advanced, "advanced-pass");
            ViewModel<HomeViewModel>().DoStartupActions();
            // Against a server at data exchange version "2.9", start-up reports the incompatible
            // version and signs the user out.
            Assert.Contains(TerraFlexStrings.IncompatibleCommsVersionFormat("2.9"), _output.ToString());
            Assert.Equal("LoginView", View);
            Assert.False(ApplicationController.Instance.IsUserLoggedIn);
        }

        [Fact]
        public void MapCache_DownloadedAndUnchanged_IsNotFetchedAgainAfterARestart()
        {
            SignInAndSync(Advanced, "advanced-pass");
            WaitFor(() => MapCache.GetMapCaches(ApplicationController.Instance.DataManager).All(m => m.Downloaded));
            _host.Stop();
            StartApp();
            // The output is cleared after the restart, so only requests made by the second sync
            // can appear in it.
            lock (_output) _output.GetStringBuilder().Clear();

            SignInAndSync(Advanced, "advanced-pass");
            WaitFor(() => MapCache.GetMapCaches(ApplicationController.Instance.DataManager).All(m => m.Downloaded));
            // A downloaded, unchanged cache would otherwise show up as a GET request line in the
            // captured output.
            Assert.DoesNotContain("GET /files/mapcaches/", _output.ToString());
        }

        [Fact]
        public void Sync_DownloadsTheAssignedRealtimeConfiguration_TheSettingsListIt()
        {
            SignInAndSync(Advanced, "advanced-pass");
            // The sync leaves exactly one field configuration, and its URL is the loopback server
            // address.
            FieldSystemConfiguration configuration = FieldSystemConfiguration.ReadAllFieldConfigurations(ApplicationController.Instance.DataManager).Single();
            Assert.Equal("127.0.0.1", configuration.Settings.RealtimeConfiguration.ExternalInternetConfiguration.Url);

            ViewNavigator.ShowSettings();
            var list = ViewModel<SettingsViewModel>().Elements.OfType<ListElement>().Single(e => e.Caption == TerraFlexStrings.RealTimeConfiguration);
            // The settings list offers None first, then the configuration by name.
            Assert.Equal(new[] { TerraFlexStrings.None, configuration.Name }, list.StringChoices);
        }

        [Fact]
        public void About_ShowsTheVersions_LogOffReturnsToLogin()
        {
            var home = SignInAndSync(Advanced, "advanced-pass");
            home.ShowAboutCommand.Execute(null);
            Assert.Contains("VIEW AboutView", _output.ToString());
            Assert.Equal("3.1", ViewModel<AboutViewModel>().CommsVersion);
            // The test leaves the About page before logging off from home.
            _host.View.GoBack();

            ViewModel<HomeViewModel>().LogoutCommand.Execute(null);
            Assert.Equal("LoginView", View);
            Assert.False(ApplicationController.Instance.IsUserLoggedIn);
        }

        [Fact]
        public void LoginError_SeveritiesFollowTheTypeOrder()
        {
            foreach (LoginErrorType type in Enum.GetValues(typeof(LoginErrorType)))
            {
                var error = new LoginError(type, null, null);
                bool warningOnly = type == LoginErrorType.Warning || type == LoginErrorType.UsageLimitReached;
                Assert.Equal(type != LoginErrorType.None, error.IsWarning);
                // Every type except None is a warning. All of them except Warning and
                // UsageLimitReached are also errors.
                Assert.Equal(type != LoginErrorType.None && !warningOnly, error.IsError);
            }
        }

        [Fact]
        public void Edition_BasicHasNoJobsOrNavigation_AdvancedHasBoth()
        {
            Edition edition = new BasicEdition();
            Assert.False(edition.Create(EditionType.Basic).SupportsJobs);
            Assert.False(edition.Create(EditionType.Basic).SupportsNavigation);
            Assert.True(edition.Create(EditionType.Advanced).SupportsJobs);
            Assert.True(edition.Create(EditionType.Advanced).SupportsNavigation);
            // An enum value outside the defined types throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => edition.Create((EditionType)7));
            // The app's edition reports no job support here, before anyone has signed in.
            Assert.False(ApplicationController.Instance.Edition.SupportsJobs);
        }

        [Fact]
        public void Login_SecretOptions_CreateAndDeleteTheServersFile()
        {
            var login = ViewModel<LoginViewModel>();
            login.Username = "choose a server";
            // This username acts as an option instead of a sign-in: it creates the servers file,
            // lists the loopback server and clears the username box.
            login.LoginCommand.Execute(null);
            Assert.True(Servers.ServersFileExists);
            Assert.True(login.IsServerListAvailable);
            Assert.Equal(new[] { "127.0.0.1" }, login.ServerList);
            Assert.Equal(string.Empty, login.Username);

            login.Username = "dEbug_!";
            // The debug username takes effect through the trial command.
            login.TrialCommand.Execute(null);
            Assert.True(SettingsManager.Instance.DebugOptionsEnabled);

            login.Username = "dEbug_! off";
            // The same text with "off" deletes the servers file and turns debug options off, and
            // the page stays on sign-in.
            login.LoginCommand.Execute(null);
            Assert.False(Servers.ServersFileExists);
            Assert.False(login.IsServerListAvailable);
            Assert.False(SettingsManager.Instance.DebugOptionsEnabled);
            Assert.Equal("LoginView", View);
        }
    }
}
