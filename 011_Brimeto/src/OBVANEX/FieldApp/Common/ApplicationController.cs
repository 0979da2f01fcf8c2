using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Brimeto.MGISSDK.Data.Field;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.DataExchange;
using Brimeto.OBVANEX.Resources;
using GalaSoft.MvvmLight.Ioc;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	/// <summary>
	/// The app's core: the signed-in session, the data on the device (DataManager) and its sync with
	/// the server, the project and job the user works in, and the edition the user's entitlement
	/// gives. The host creates it once after SettingsManager; view models reach it through Instance.
	/// </summary>
	public partial class ApplicationController
	{
		private Edition _edition;

		public ApplicationController(string dataFolder)
		{
			Instance = this;
			DataFolder = dataFolder;
			LogFolder = Path.Combine(dataFolder, "Logs");
			MapCacheFolder = Path.Combine(dataFolder, "MapCaches");
			Directory.CreateDirectory(LogFolder);
			Directory.CreateDirectory(MapCacheFolder);

			DataManager = new DataManager(Path.Combine(dataFolder, "Data"));
			DataExchange = new DataExchange.DataExchange();
			ConnectionMonitor = new ConnectionMonitor(DataExchange);
			ConnectionMonitor.ConnectOnWifiOnly = SettingsManager.Instance.ConnectOnWifiOnly;
			if (SimpleIoc.Default.IsRegistered<INetworkReporter>())
				ConnectionMonitor.NetworkReporter = Services.Get<INetworkReporter>();
			SettingsManager.Instance.SettingsChanged += settingsManager_SettingsChanged;
			SyncManager = new SyncManager(this, DataExchange);
			MapCacheDownloader = new MapCacheDownloader();
			MapCacheDownloader.MapCacheDownloadCompleted += MapCacheDownloader_MapCacheDownloadCompleted;
			_edition = new BasicEdition().Create(SettingsManager.Instance.LastEditionType);
			Log.Instance.Info(SystemInfoLogger.GetSystemInfo());
		}

		public static ApplicationController Instance { get; private set; }

		#region Events

		public event EventHandler UserLoggedIn;
		public event EventHandler<ObjectEventArgs> ProjectOpened;
		public event EventHandler ProjectClosed;
		public event ProjectsChangedEventHandler ProjectsChanged;
		public event EventHandler<ObjectEventArgs> JobOpened;
		public event EventHandler JobClosed;
		public event JobsChangedEventHandler JobsChanged;
		public event JobEntitiesDownloadedEventHandler JobEntitiesDownloaded;
		public event Action<Entity> EntityAdded;
		public event Action<Entity> EntityChanged;
		public event EventHandler EditionChanged;

		#endregion

		#region Properties

		public string DataFolder { get; private set; }

		public string LogFolder { get; private set; }

		public string MapCacheFolder { get; private set; }

		public string BinaryObjectsFolder
		{
			get { return Path.Combine(DataFolder, "Data", "BinaryObjects"); }
		}

		public DataManager DataManager { get; private set; }

		public DataExchange.DataExchange DataExchange { get; private set; }

		public ConnectionMonitor ConnectionMonitor { get; private set; }

		public SyncManager SyncManager { get; private set; }

		public MapCacheDownloader MapCacheDownloader { get; private set; }

		/// <summary>
		/// What the user's entitlement allows; Basic until a sign-in says otherwise.
		/// </summary>
		public Edition Edition
		{
			get { return _edition; }
		}

		public bool TrialModeEnabled
		{
			get { return SettingsManager.Instance.TrialModeEnabled; }
		}

		public bool IsUserLoggedIn { get; private set; }

		/// <summary>
		/// True when an inspector device, not a user, is signed in.
		/// </summary>
		public bool IsDeviceSession { get; private set; }

		/// <summary>
		/// True once the session's first sync has been asked for.
		/// </summary>
		public bool InitialSync { get; internal set; }

		/// <summary>
		/// The service's data exchange version, as read at sign-in.
		/// </summary>
		public string DataExchangeVersion
		{
			get { return DataExchange.Version; }
		}

		public Version AppVersion
		{
			get { return Assembly.GetExecutingAssembly().GetName().Version; }
		}

		#endregion

		#region Session

		/// <summary>
		/// Signs the user in with the server in the settings; the error tells why not, or warns.
		/// </summary>
		public bool AuthenticateUser(string userName, string password, out LoginError error)
		{
			ConfigureDataExchange();
			LoginResult result = DataExchange.Login(userName, password);
			error = GetLoginError(result);
			if (!error.IsError)
				OnAuthenticated(result, false);
			return !error.IsError;
		}

		/// <summary>
		/// Signs an inspector device in: its hardware id, the name it proposes, its password.
		/// </summary>
		public bool AuthenticateDevice(string password, string identification, out LoginError error)
		{
			ConfigureDataExchange();
			string hardwareId = SimpleIoc.Default.IsRegistered<IHardwareIdentification>()
				? Services.Get<IHardwareIdentification>().GetHardwareId() : identification;
			LoginResult result = DataExchange.LoginDevice(hardwareId, identification, password);
			error = GetLoginError(result);
			if (!error.IsError)
			{
				// A device signs in with its own account, never a trial one, and its identity is
				// the session's user, as the user name is for a user's sign-in.
				SettingsManager.Instance.TrialModeEnabled = false;
				SettingsManager.Instance.LastEnteredUserName = identification;
				OnAuthenticated(result, true);
			}
			return !error.IsError;
		}

		/// <summary>
		/// Starts the work of a signed-in session: connection monitoring and sync (which waits for
		/// Resume).
		/// </summary>
		public void StartUserSession()
		{
			IsUserLoggedIn = true;
			ConnectionMonitor.Resume();
			if (UserLoggedIn != null)
				UserLoggedIn(this, EventArgs.Empty);
		}

		/// <summary>
		/// Ends the work session of the current job; the next work starts a new one.
		/// </summary>
		public void StopCurrentSession()
		{
			if (DataManager.CurrentJob != null)
				DataManager.CurrentJob.EndSession();
		}

		/// <summary>
		/// Signs out: sync and monitoring stop, the project closes and the server session ends.
		/// </summary>
		public void LogOff()
		{
			StopCurrentSession();
			SyncManager.Reset();
			ConnectionMonitor.Suspend();
			DataExchange.Logout();
			ConnectionMonitor.SetConnectionStatus(ConnectionStatus.Unknown);
			IsUserLoggedIn = false;
			IsDeviceSession = false;
			InitialSync = false;
			if (DataManager.CurrentProject != null)
			{
				DataManager.CloseProject();
				RaiseProjectClosed(null);
			}
		}

		public void SetLocale(string locale)
		{
			SettingsManager.Instance.Locale = locale;
			TerraFlexStrings.Culture = string.IsNullOrEmpty(locale) ? null : new System.Globalization.CultureInfo(locale);
		}

		/// <summary>
		/// Logs an event that still has handlers when its owner goes away (a missed unsubscribe).
		/// </summary>
		public void CheckEventHasNoSubscribers(Delegate eventDelegate)
		{
			if (eventDelegate == null)
				return;
			foreach (Delegate handler in eventDelegate.GetInvocationList())
				Log.Instance.WarnFormat("Event handler still subscribed: {0}.{1}", handler.Method.DeclaringType, handler.Method.Name);
		}

		#endregion

		#region Projects and jobs

		public bool CanSelectProject(out string title, out string message)
		{
			title = string.Empty;
			message = string.Empty;
			if (DataManager.Projects.Count == 0)
			{
				title = TerraFlexStrings.CantSelectProject;
				message = TerraFlexStrings.NoProjectsReceived;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Opens the project of that name with the job last open in it (the default job when none).
		/// </summary>
		public void SelectProject(string projectName)
		{
			Project project = DataManager.Projects.Find(p => p.Name == projectName);
			if (project == null)
				return;

			if (DataManager.CurrentProject != null)
			{
				DataManager.CloseProject();
				RaiseProjectClosed(null);
			}
			SettingsManager.Instance.SelectedProjectName = project.Name;
			DataManager.OpenProject(project);
			if (ProjectOpened != null)
				ProjectOpened(this, new ObjectEventArgs(project));

			Guid lastJobId = SettingsManager.Instance.GetLastOpenJob(project.ID);
			Job job = Edition.SupportsJobs ? project.Jobs.Find(j => j.ID == lastJobId) : null;
			OpenJob(job ?? project.Jobs.Find(j => j.IsDefaultJob));
		}

		public void OpenSelectedProjectAndJob()
		{
			SelectProject(SettingsManager.Instance.SelectedProjectName);
		}

		public void OpenJob(Job job)
		{
			if (job == null)
				return;
			if (DataManager.CurrentJob != null && DataManager.CurrentJob != job)
			{
				StopCurrentSession();
				if (JobClosed != null)
					JobClosed(this, EventArgs.Empty);
			}
			DataManager.OpenJob(job);
			if (job.IsDefaultJob)
				SettingsManager.Instance.ClearLastOpenJob(job.Project.ID);
			else
				SettingsManager.Instance.SetLastOpenJob(job.Project.ID, job.ID);
			if (JobOpened != null)
				JobOpened(this, new ObjectEventArgs(job));
		}

		public void CloseCurrentJobAndOpenDefaultJob()
		{
			Project project = DataManager.CurrentProject;
			if (project != null)
				OpenJob(project.Jobs.Find(j => j.IsDefaultJob));
		}

		/// <summary>
		/// Marks the job completed; the next sync hands it back to the server.
		/// </summary>
		public void CompleteJob(Job job)
		{
			job.PendingReturn = true;
			DataManager.StoreProject(job.Project);
			if (DataManager.CurrentJob != null && DataManager.CurrentJob.ID == job.ID)
				CloseCurrentJobAndOpenDefaultJob();
			RaiseJobsChanged(false);
			SyncManager.StartSync();
		}

		public void GetProjectDeleteMessage(out string title, out string message, out bool canContinue)
		{
			title = TerraFlexStrings.Remove;
			Project project = DataManager.CurrentProject;
			canContinue = project != null && !project.Jobs.Any(j => j.Entities.Any(e => !e.Synchronized));
			message = project == null ? TerraFlexStrings.NoProjectSelected
				: canContinue ? TerraFlexStrings.RemoveProjectConfirmation : TerraFlexStrings.CantRemoveProjectWithUnsyncedForms;
		}

		/// <summary>
		/// Removes the current project from the device; it comes back with the next sync while the
		/// server still assigns it.
		/// </summary>
		public void RemoveCurrentProject()
		{
			Project project = DataManager.CurrentProject;
			if (project == null)
				return;
			DataManager.RemoveProject(project);
			SyncManager.ForgetProject(project.ID);
			RaiseProjectClosed(project);
			RaiseProjectsChanged(false);
		}

		public void GetRemoveFormsMessage(out string title, out string message, out bool canContinue)
		{
			title = TerraFlexStrings.RemoveForms;
			Project project = DataManager.CurrentProject;
			canContinue = project != null && project.Jobs.Any(j => j.Entities.Any(e => e.Synchronized || TrialModeEnabled));
			message = !canContinue ? TerraFlexStrings.NoCollectedFormsToRemove
				: TrialModeEnabled ? TerraFlexStrings.RemoveFormsConfirmationTrialMode : TerraFlexStrings.RemoveFormsConfirmation;
		}

		/// <summary>
		/// Removes the sent forms of the current project from the device (in trial mode, where
		/// nothing is sent, all of them); forms waiting to be sent stay.
		/// </summary>
		public void RemoveForms()
		{
			Project project = DataManager.CurrentProject;
			if (project == null)
				return;
			Guid currentJobId = DataManager.CurrentJob == null ? Guid.Empty : DataManager.CurrentJob.ID;
			List<Entity> kept = TrialModeEnabled ? new List<Entity>()
				: project.Jobs.SelectMany(j => j.Entities).Where(e => !e.Synchronized).ToList();

			Project emptied;
			using (var stream = new MemoryStream())
			{
				Project.Save(project, stream);
				stream.Position = 0;
				emptied = Project.Load(stream);
			}
			DataManager.RemoveProject(project);
			DataManager.StoreProject(emptied);
			foreach (Entity entity in kept)
			{
				Job job = emptied.Jobs.Find(j => j.ID == entity.JobID);
				if (job != null)
					job.StoreEntity(entity);
			}
			DataManager.OpenProject(emptied);
			OpenJob(emptied.Jobs.Find(j => j.ID == currentJobId) ?? emptied.Jobs.Find(j => j.IsDefaultJob));
		}

		#endregion

		#region Features

		public bool CanCreateNewFeatures(out string title, out string message)
		{
			title = string.Empty;
			message = string.Empty;
			Project project = DataManager.CurrentProject;
			if (project == null)
			{
				title = TerraFlexStrings.NoProjectSelected;
				message = TerraFlexStrings.SelectProjectFirst;
				return false;
			}
			if (project.EntityDefinitions.Count == 0)
			{
				title = project.Name;
				message = TerraFlexStrings.CurrentProjectHasNoFormTemplates;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Lets the user pick the form of the new feature.
		/// </summary>
		public void CreateNewFeature()
		{
			string title;
			string message;
			if (CanCreateNewFeatures(out title, out message))
				ViewNavigator.ShowFeatureTypesList();
			else
				Services.Get<IAlertService>().Show(title, message);
		}

		/// <summary>
		/// Opens a new feature of the form; the form moves to the top of the recent ones.
		/// </summary>
		public void CreateNewFeature(Guid entityDefinitionId)
		{
			SettingsManager.Instance.AddRecentEntityDefinition(DataManager.CurrentProject.ID, entityDefinitionId);
			ViewNavigator.ShowFormCreate(entityDefinitionId, Guid.Empty, Guid.Empty);
		}

		/// <summary>
		/// The forms of the current project used last, most recent first.
		/// </summary>
		public List<EntityDefinition> GetRecentEntityDefinitions()
		{
			Project project = DataManager.CurrentProject;
			if (project == null)
				return new List<EntityDefinition>();
			return SettingsManager.Instance.GetRecentEntityDefinitions(project.ID)
				.Select(id => project.GetEntityDefinition(id)).Where(d => d != null).ToList();
		}

		#endregion

		#region Raised by the sync

		internal void RaiseProjectsChanged(bool projectsAdded)
		{
			if (projectsAdded)
				SettingsManager.Instance.NewProjects = true;
			if (ProjectsChanged != null)
				ProjectsChanged(projectsAdded);
		}

		internal void RaiseProjectClosed(Project project)
		{
			if (ProjectClosed != null)
				ProjectClosed(this, EventArgs.Empty);
		}

		internal void RaiseJobsChanged(bool jobsAdded)
		{
			if (JobsChanged != null)
				JobsChanged(jobsAdded);
		}

		internal void RaiseJobEntitiesDownloaded(Guid jobId)
		{
			if (JobEntitiesDownloaded != null)
				JobEntitiesDownloaded(jobId);
		}

		#endregion

		#region Private

		/// <summary>
		/// The Wi-Fi-only sync setting goes to the connection monitor as it changes.
		/// </summary>
		private void settingsManager_SettingsChanged(object sender, SettingsChangedEventArgs e)
		{
			if (e.ChangedKeys.Contains("ConnectOnWifiOnly"))
				ConnectionMonitor.ConnectOnWifiOnly = SettingsManager.Instance.ConnectOnWifiOnly;
		}

		private void ConfigureDataExchange()
		{
			SettingsManager settings = SettingsManager.Instance;
			DataExchange.Server = settings.ServerPath;
			DataExchange.Scheme = settings.ServerScheme;
			int port;
			DataExchange.Port = int.TryParse(settings.ServerPort, out port) ? port : 443;
		}

		/// <summary>
		/// The entitlement sets the edition; the organization is kept for the home view.
		/// </summary>
		private void OnAuthenticated(LoginResult result, bool deviceSession)
		{
			IsDeviceSession = deviceSession;
			EditionType editionType = result.Entitlement == LoginResult.TerraFlexAdvanced ? EditionType.Advanced : EditionType.Basic;
			SettingsManager.Instance.LastEditionType = editionType;
			SettingsManager.Instance.LastEnteredOrganizationName = result.Organization;
			if (_edition.SupportsJobs != (editionType == EditionType.Advanced))
			{
				_edition = _edition.Create(editionType);
				if (EditionChanged != null)
					EditionChanged(this, EventArgs.Empty);
			}
			ConnectionMonitor.SetConnectionStatus(ConnectionStatus.ConnectedAuthorized, result.Organization);
		}

		/// <summary>
		/// The error a sign-in answer stands for: the call's failure, else its memo code.
		/// </summary>
		private static LoginError GetLoginError(LoginResult result)
		{
			string title = TerraFlexStrings.FailedToSignIn;
			if (result.Exception != null)
			{
				var webException = result.Exception as System.Net.WebException;
				bool serverProblem = webException != null && (int)Brimeto.OBVANEX.DataExchange.DataExchange.GetStatusCodeFromWebException(webException) >= 500;
				return new LoginError(LoginErrorType.NoConnectivity, title,
					serverProblem ? TerraFlexStrings.SignInServiceUnavailable : SyncErrorInfo.GetCannotConnectToServerError());
			}

			switch (result.LoginMemoCode)
			{
				case LoginResult.LimitWarn:
					return new LoginError(LoginErrorType.UsageLimitReached, TerraFlexStrings.SignIn, TerraFlexStrings.MaximumSignInLimitReached);
				case LoginResult.LimitError:
					return new LoginError(LoginErrorType.UsageLimitExceeded, title, TerraFlexStrings.MaximumSignInLimitExceeded);
				case LoginResult.NoDeviceLicense:
					return new LoginError(LoginErrorType.UsageLimitExceeded, title, TerraFlexStrings.MaximumDevicesExceeded);
				case LoginResult.NoSubscription:
					return new LoginError(LoginErrorType.Unauthorized, title, TerraFlexStrings.NoSubscription);
				case LoginResult.NoUserSeatAllocation:
					return new LoginError(LoginErrorType.Unauthorized, title, TerraFlexStrings.NoUserSeatAllocated);
				case LoginResult.PendingInstall:
					return new LoginError(LoginErrorType.Unauthorized, title, TerraFlexStrings.TheInstallationIsIncompleteOrCorrupted);
				case LoginResult.TSSOFail:
				case LoginResult.NoTFUser:
				case LoginResult.InvalidDexPassword:
					return new LoginError(LoginErrorType.Password, title, TerraFlexStrings.IncorrectUsernameOrPassword);
			}

			return result.Authenticated
				? new LoginError(LoginErrorType.None, null, null)
				: new LoginError(LoginErrorType.Unauthorized, title, TerraFlexStrings.IncorrectUsernameOrPassword);
		}

		#endregion
	}
}
