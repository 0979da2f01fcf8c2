/*
 * Backs the home screen: it copies the current project, job, user and sync state from the
 * ApplicationController, SettingsManager, DataManager and SyncManager singletons into bindable
 * properties, and exposes RelayCommands for the screen's buttons. Initialize fills the project,
 * user and job values and subscribes to controller, settings, sync and map-cache events. Cleanup
 * detaches the same handlers, so the two calls must be paired. Sync and map-cache handlers do
 * their work through IMainThreadInvoker.BeginInvokeOnMainThread, which queues their property
 * updates to the main thread. Two status sources, the main sync and the map cache download, are
 * merged into CombinedSyncState and CombinedSyncColorState. Long removals run on a worker thread
 * while ProgressDialogText shows a progress dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using Brimeto.MGISSDK.Data.Field;
using DataManager = Brimeto.MGISSDK.Data.Field.DataManager;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.Resources;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	/// <summary>
	/// Every settable display property goes through Set, which raises PropertyChanged and returns
	/// true only when the value actually changed. Several setters rely on that return value to run
	/// side effects only on a real change.
	/// </summary>
	public class HomeViewModel : ViewModelBaseEx
	{
		/// <summary>
		/// These references are read once, when the view model is constructed. If the singletons
		/// later hand out different manager instances, this view model keeps using the ones it
		/// captured here.
		/// </summary>
		readonly ApplicationController _applicationController = ApplicationController.Instance;
		readonly SettingsManager _settingsManager = SettingsManager.Instance;
		readonly DataManager _dataManager = ApplicationController.Instance.DataManager;
		readonly SyncManager _syncManager = ApplicationController.Instance.SyncManager;
		readonly ConnectionMonitor _connectionMonitor = ApplicationController.Instance.ConnectionMonitor;

		#region Properties

		/// <summary>
		/// Each label is read from the localized string table on every get, so none of them is
		/// cached here.
		/// </summary>
		public string ProjectsLabel { get { return TerraFlexStrings.Projects; } }
		public string JobsLabel { get { return TerraFlexStrings.Tasks; } }
		public string FormsLabel { get { return TerraFlexStrings.Forms; } }
		public string CollectLabel { get { return TerraFlexStrings.Collect; } }
		public string MapLabel { get { return TerraFlexStrings.Map; } }
		public string ListLabel { get { return TerraFlexStrings.List; } }
		public string AboutLabel { get { return TerraFlexStrings.About; } }
		public string AccountLabel { get { return TerraFlexStrings.Account; } }
		public string ApplicationLabel { get { return TerraFlexStrings.Application; } }
		public string LocationStatusLabel { get { return TerraFlexStrings.LocationStatus; } }
		public string ProjectLabel { get { return TerraFlexStrings.Project; } }
		public string RemoveFormsLabel { get { return TerraFlexStrings.RemoveForms; } }
		public string SettingsLabel { get { return TerraFlexStrings.Settings; } }
		public string SyncLabel { get { return TerraFlexStrings.Sync; } }

		/// <summary>
		/// True only while the alert and project-selection block in syncManager_SyncCompleted runs.
		/// A completion that reaches that block in the meantime skips it.
		/// </summary>
		private bool _showingDialog;
		private bool _showingProjectDialog;
		private string _progressDialogText;
		/// <summary>
		/// Records whether the current progress dialog was opened through SyncProgressDialogText,
		/// so syncManager_SyncCompleted hides only a sync-owned dialog.
		/// </summary>
		private bool _progressDialogIsForSync;
		private bool _projectsAdded;
		private bool _jobsAdded;
		private string _projectName;
		private byte[] _projectImage;
		private byte[] _blurImage;
		private string _projectCount;
		private string _collectedFormCount;
		/// <summary>
		/// Starts as true, but Initialize overwrites it through UpdateAllProjectInfo and
		/// UpdateAllJobInfo before the screen can rely on it.
		/// </summary>
		private bool _isNotDefaultJob = true;
		private bool _projectHasPendingDelete;
		private bool _jobHasPendingDelete;
		private bool _isProjectOpen;
		private string _jobsCount;
		private string _jobName;
		private string _jobStatus;
		private int _percentDone;
		private long _entitiesThatNeededWork;
		private long _entitiesCompleted;
		private SyncStates _combinedSyncState;
		private SyncColorStates _combinedSyncColorState;
		private SyncStates _syncState;
		private SyncColorStates _syncColorState;
		private string _syncStatusText;
		private string _syncUnsentCount;
		private string _syncDetailedErrorMessage;
		/// <summary>
		/// Null means no map cache status has been received since the last map cache completion.
		/// SetCombinedSyncState and ToggleSyncColorState treat non-null as "map cache sync
		/// running".
		/// </summary>
		private MapCacheSyncStatus _mapCacheSyncStatus;
		private SyncColorStates _mapCacheSyncColorState;
		private string _mapCacheSyncStatusText;
		private string _user;
		private string _organization;
		private bool _incompatibleDataExchange;
		private bool _jobsVisible;

		public bool ProjectsAdded
		{
			get { return _projectsAdded; }
			set
			{
				// The flag is written to SettingsManager.NewProjects only when it really changes,
				// so the "new projects" indicator survives a restart. Initialize reads it back
				// from there.
				if (Set(() => ProjectsAdded, ref _projectsAdded, value))
				{
					_settingsManager.NewProjects = _projectsAdded;
				}
			}
		}

		public bool JobsAdded
		{
			get { return _jobsAdded; }
			set { Set(() => JobsAdded, ref _jobsAdded, value); }
		}

		/// <summary>
		/// Read-only here. Only DoStartupActions sets the backing field, from the data exchange
		/// version check.
		/// </summary>
		public bool IncompatibleDataExchange
		{
			get { return _incompatibleDataExchange; }
		}

		public List<string> ProjectNames
		{
			// Rebuilt from DataManager.Projects and sorted on every read, so callers get a fresh
			// copy each time. Duplicate names are kept.
			get
			{
				var projectNames = new List<string>();
				foreach (var project in _dataManager.Projects)
				{
					projectNames.Add(project.Name);
				}
				projectNames.Sort();
				return projectNames;
			}
		}

		/// <summary>
		/// Flag that indicates that the Project List dialog is being shown,
		/// to make sure that some notifications don't show up.
		/// </summary>
		public bool ShowingProjectDialog
		{
			get { return _showingProjectDialog; }
			set { _showingProjectDialog = value; }
		}

		public string SelectedProjectName
		{
			get
			{
				// A saved name that no longer matches any current project is reported as an empty
				// string. For example, a saved "North" after North was removed gives "".
				var selectedProjectName = _settingsManager.SelectedProjectName;
				if (!ProjectNames.Contains(selectedProjectName))
				{
					selectedProjectName = string.Empty;
				}
				return selectedProjectName;
			}
		}

		/// <summary>
		/// Use this property to show & hide the progress dialog that is
		/// displayed by the platform-specific MainActivity that implements
		/// IProgressDialogUpdater.  Setting this property to a non-null value
		/// will show the progress dialog with the specified text.  Setting this
		/// to null hides the progress dialog.  Since it's just a property it
		/// can be updated from a thread.
		/// </summary>
		public string ProgressDialogText
		{
			get { return _progressDialogText; }
			set
			{
				// Any real change of text through this public setter marks the dialog as not
				// sync-owned. SyncProgressDialogText sets the flag back to true afterwards.
				if (Set(() => ProgressDialogText, ref _progressDialogText, value))
				{
					_progressDialogIsForSync = false;
				}
			}
		}

		/// <summary>
		/// Convenience method that sets the ProgressDialogText and records that
		/// it's meant to be hidden when sync is complete.
		/// </summary>
		private string SyncProgressDialogText
		{
			set
			{
				// The order matters: the ProgressDialogText setter clears
				// _progressDialogIsForSync, so the flag must be set after it. Otherwise
				// syncManager_SyncCompleted would not hide the dialog.
				ProgressDialogText = value;
				_progressDialogIsForSync = true;
			}
		}

		public JobProgressRatio JobStatusUnfinishedCompleted
		{
			get
			{
				// CurrentJob is used without a null check. Read this only while a job is open;
				// UpdateAllJobInfo raises its change notification only in that case.
				long workNeeded, completed;
				_dataManager.CurrentJob.GetWorkStatistics(out workNeeded, out completed);
				return new JobProgressRatio(completed, workNeeded);
			}
		}

		public string ProjectName
		{
			get { return _projectName; }
			set { Set(() => ProjectName, ref _projectName, value); }
		}

		public byte[] ProjectImage
		{
			get { return _projectImage; }
			set { Set(() => ProjectImage, ref _projectImage, value); }
		}

		public byte[] BlurImage
		{
			get { return _blurImage; }
			set { Set(() => BlurImage, ref _blurImage, value); }
		}

		public string JobName
		{
			get { return _jobName; }
			set { Set(() => JobName, ref _jobName, value); }
		}

		public string JobStatus
		{
			get { return _jobStatus; }
			set { Set(() => JobStatus, ref _jobStatus, value); }
		}

		public bool IsNotDefaultJob
		{
			get { return _isNotDefaultJob; }
			set { Set(() => IsNotDefaultJob, ref _isNotDefaultJob, value); }
		}

		public long EntitiesThatNeededWork
		{
			get { return _entitiesThatNeededWork; }
			set { Set(() => EntitiesThatNeededWork, ref _entitiesThatNeededWork, value); }
		}

		public long EntitiesCompleted
		{
			get { return _entitiesCompleted; }
			set { Set(() => EntitiesCompleted, ref _entitiesCompleted, value); }
		}

		public int PercentDone
		{
			get { return _percentDone; }
			set { Set(() => PercentDone, ref _percentDone, value); }
		}

		public string ProjectCount
		{
			get { return _projectCount; }
			set { Set(() => ProjectCount, ref _projectCount, value); }
		}

		public string JobsCount
		{
			get { return _jobsCount; }
			set { Set(() => JobsCount, ref _jobsCount, value); }
		}

		public string CollectedFormCount
		{
			get { return _collectedFormCount; }
			set { Set(() => CollectedFormCount, ref _collectedFormCount, value); }
		}

		public bool ProjectHasPendingDelete
		{
			get { return _projectHasPendingDelete; }
			set { Set(() => ProjectHasPendingDelete, ref _projectHasPendingDelete, value); }
		}

		public bool JobHasPendingDelete
		{
			get { return _jobHasPendingDelete; }
			set { Set(() => JobHasPendingDelete, ref _jobHasPendingDelete, value); }
		}

		public bool IsProjectOpen
		{
			get { return _isProjectOpen; }
			set { Set(() => IsProjectOpen, ref _isProjectOpen, value); }
		}

		/// <summary>
		/// The sync state that is a combination of the SyncState and MapCacheSyncStatus.
		/// </summary>
		public SyncStates CombinedSyncState
		{
			get { return _combinedSyncState; }
			set { Set(() => CombinedSyncState, ref _combinedSyncState, value); }
		}

		private void SetCombinedSyncState()
		{
			// The precedence runs from lowest to highest: Idle, then Active whenever a map cache
			// status exists, then any non-Idle main sync state. For example, main sync Complete
			// with a map cache download running gives Complete.
			var combinedSyncState = SyncStates.Idle;
			if (_mapCacheSyncStatus != null) combinedSyncState = SyncStates.Active;
			if (SyncState != SyncStates.Idle) combinedSyncState = SyncState;
			CombinedSyncState = combinedSyncState;
		}

		/// <summary>
		/// The sync text color state that is a combination of the SyncColorState and
		/// MapCacheSyncColorState.
		/// </summary>
		public SyncColorStates CombinedSyncColorState
		{
			get { return _combinedSyncColorState; }
			set { Set(() => CombinedSyncColorState, ref _combinedSyncColorState, value); }
		}

		private void SetCombinedSyncColorState()
		{
			// The main sync color overrides the map cache color. For example, map cache Blue with
			// main sync Transparent gives Blue, and map cache Blue with main sync Red gives Red.
			var combinedSyncColorState = SyncColorStates.Transparent;
			if (MapCacheSyncColorState != SyncColorStates.Transparent) combinedSyncColorState = MapCacheSyncColorState;
			if (SyncColorState != SyncColorStates.Transparent) combinedSyncColorState = SyncColorState;
			CombinedSyncColorState = combinedSyncColorState;
		}

		/// <summary>
		/// The SyncState represents the main state currently displayed on the home screen.
		/// </summary>
		public SyncStates SyncState
		{
			get { return _syncState; }
			// Assigning SyncState directly does not recompute CombinedSyncState. Only SetSyncState
			// and the map cache handlers do that.
			set { Set(() => SyncState, ref _syncState, value); }
		}

		public SyncColorStates SyncColorState
		{
			get { return _syncColorState; }
			set
			{
				// Both color setters recompute the combined color only on a real change.
				if (Set(() => SyncColorState, ref _syncColorState, value))
				{
					SetCombinedSyncColorState();
				}
			}
		}

		private void SetSyncState()
		{
			// Maps the sync manager's status value one to one onto the display state. A status
			// value outside these five cases leaves SyncState unchanged.
			switch (SyncStatus.Status)
			{
				case SyncStatusValue.Idle:
					SyncState = SyncStates.Idle;
					break;
				case SyncStatusValue.Active:
					SyncState = SyncStates.Active;
					break;
				case SyncStatusValue.Complete:
					SyncState = SyncStates.Complete;
					break;
				case SyncStatusValue.ConnectionError:
					SyncState = SyncStates.ConnectionError;
					break;
				case SyncStatusValue.NonConnectionError:
					SyncState = SyncStates.NonConnectionError;
					break;
			}
			SetCombinedSyncState();
		}

		public SyncColorStates MapCacheSyncColorState
		{
			get { return _mapCacheSyncColorState; }
			set
			{
				if (Set(() => MapCacheSyncColorState, ref _mapCacheSyncColorState, value))
				{
					SetCombinedSyncColorState();
				}
			}
		}

		public string MapCacheSyncStatusText
		{
			get { return _mapCacheSyncStatusText; }
			set { Set(() => MapCacheSyncStatusText, ref _mapCacheSyncStatusText, value); }
		}

		public string SyncStatusText
		{
			get { return _syncStatusText; }
			set { Set(() => SyncStatusText, ref _syncStatusText, value); }
		}

		public string SyncUnsentCount
		{
			get { return _syncUnsentCount; }
			set { Set(() => SyncUnsentCount, ref _syncUnsentCount, value); }
		}

		public string SyncDetailedErrorMessage
		{
			get { return _syncDetailedErrorMessage; }
			set { Set(() => SyncDetailedErrorMessage, ref _syncDetailedErrorMessage, value); }
		}

		public string User
		{
			get { return _user; }
			set { Set(() => User, ref _user, value); }
		}

		public string Organization
		{
			get { return _organization; }
			set { Set(() => Organization, ref _organization, value); }
		}

		public bool JobsVisible
		{
			get { return _jobsVisible; }
			set { Set(() => JobsVisible, ref _jobsVisible, value); }
		}

		/// <summary>
		/// Read live from the sync manager on each access; nothing is stored here.
		/// </summary>
		public SyncStatus SyncStatus
		{
			get { return _syncManager.SyncStatus; }
		}

		#endregion

		/// <summary>
		/// MvvmLight's SimpleIoc uses the constructor marked PreferredConstructor when it builds
		/// this view model. That constructor passes the key "HomeView" to the base class.
		/// </summary>
		[PreferredConstructor]
		public HomeViewModel()
			: base("HomeView")
		{
		}

		/// <summary>
		/// Lets a caller supply a different view key to the base class.
		/// </summary>
		public HomeViewModel(string key)
			: base(key)
		{
		}

		#region Initialize

		public override void Initialize(object data)
		{
			// Initialize copies state first and then subscribes. Calling it twice without Cleanup
			// in between would attach every handler twice.
			JobsVisible = _applicationController.Edition.SupportsJobs;

			UpdateAllProjectInfo();
			UpdateUserInfo();
			UpdateAllJobInfo();

			_applicationController.UserLoggedIn += applicationController_UserLoggedIn;
			_applicationController.ProjectOpened += applicationController_ProjectOpened;
			_applicationController.ProjectClosed += applicationController_ProjectClosed;
			_applicationController.ProjectsChanged += applicationController_ProjectsChanged;

			_applicationController.JobOpened += applicationController_JobOpened;
			_applicationController.JobClosed += applicationController_JobClosed;
			_applicationController.JobsChanged += applicationController_JobsChanged;
			_applicationController.EntityChanged += applicationController_EntityChanged;
			_applicationController.EntityAdded += applicationController_EntityAdded;
			_applicationController.EditionChanged += _applicationController_EditionChanged;

			_settingsManager.SettingsChanged += settingsManager_SettingsChanged;

			_syncManager.ManualSyncStarted += syncManager_ManualSyncStarted;
			_syncManager.SyncStatusChanged += syncManager_SyncStatusChanged;
			_syncManager.SyncCompleted += syncManager_SyncCompleted;
			_syncManager.SyncCountsChanged += syncManager_SyncCountsChanged;

			_applicationController.MapCacheDownloader.MapCacheManualSyncStarted +=
				MapCacheDownloader_MapCacheManualSyncStarted;
			_applicationController.MapCacheDownloader.MapCacheStatusChanged += MapCacheDownloader_MapCacheStatusChanged;
			_applicationController.MapCacheDownloader.MapCacheSyncCompleted += MapCacheDownloader_MapCacheSyncCompleted;

			// Restores the persisted "new projects" flag. Because the setter only writes back on
			// change, this does not rewrite the setting with the same value.
			ProjectsAdded = _settingsManager.NewProjects;
		}

		public override void Cleanup()
		{
			_applicationController.UserLoggedIn -= applicationController_UserLoggedIn;
			_applicationController.ProjectOpened -= applicationController_ProjectOpened;
			_applicationController.ProjectClosed -= applicationController_ProjectClosed;
			_applicationController.ProjectsChanged -= applicationController_ProjectsChanged;

			_applicationController.JobOpened -= applicationController_JobOpened;
			_applicationController.JobClosed -= applicationController_JobClosed;
			_applicationController.JobsChanged -= applicationController_JobsChanged;
			_applicationController.EntityChanged -= applicationController_EntityChanged;
			_applicationController.EntityAdded -= applicationController_EntityAdded;
			_applicationController.EditionChanged -= _applicationController_EditionChanged;

			_settingsManager.SettingsChanged -= settingsManager_SettingsChanged;

			_syncManager.ManualSyncStarted -= syncManager_ManualSyncStarted;
			_syncManager.SyncStatusChanged -= syncManager_SyncStatusChanged;
			_syncManager.SyncCompleted -= syncManager_SyncCompleted;
			_syncManager.SyncCountsChanged -= syncManager_SyncCountsChanged;

			_applicationController.MapCacheDownloader.MapCacheManualSyncStarted -=
				MapCacheDownloader_MapCacheManualSyncStarted;
			_applicationController.MapCacheDownloader.MapCacheStatusChanged -= MapCacheDownloader_MapCacheStatusChanged;
			_applicationController.MapCacheDownloader.MapCacheSyncCompleted -= MapCacheDownloader_MapCacheSyncCompleted;

			base.Cleanup();
		}

		private void UpdateUserInfo()
		{
			// In trial mode the user name is replaced by the trial label. The organization always
			// comes from the last entered value.
			if (_applicationController.TrialModeEnabled)
			{
				User = TerraFlexStrings.TrialUser;
			}
			else
			{
				User = _settingsManager.LastEnteredUserName;
			}
			Organization = _settingsManager.LastEnteredOrganizationName;
		}

		private void settingsManager_SettingsChanged(object sender, SettingsChangedEventArgs e)
		{
			// Only a change of the organization key refreshes the display, and that refresh also
			// reloads the user name.
			if (e.ChangedKeys.Contains("LastEnteredOrganizationName"))
			{
				UpdateUserInfo();
			}
		}

		private void applicationController_UserLoggedIn(object sender, EventArgs e)
		{
			UpdateUserInfo();
		}

		#endregion

		#region Project handlers

		private void applicationController_ProjectOpened(object sender, ObjectEventArgs e)
		{
			// Opening a project clears the jobs "new" indicator. It is not persisted here.
			JobsAdded = false; // hide new indicator
			UpdateAllProjectInfo();
		}

		private void applicationController_ProjectClosed(object sender, EventArgs e)
		{
			// Closing a project clears the persisted new-jobs setting as well as refreshing the
			// display.
			_settingsManager.NewJobs = false;
			UpdateAllProjectInfo();
		}

		void applicationController_ProjectsChanged(bool projectsAdded)
		{
			// This handler can only raise the indicator. It is cleared by SelectProject and
			// DoInitialProjectSelection.
			if (projectsAdded) ProjectsAdded = projectsAdded;
		}

		#endregion

		#region Job handlers

		private void applicationController_JobOpened(object sender, ObjectEventArgs e)
		{
			UpdateAllJobInfo();
			// This runs after UpdateAllJobInfo, because that method resets JobHasPendingDelete to
			// false for a default or missing job.
			JobHasPendingDelete = _syncManager.JobHasPendingDelete(_dataManager.CurrentJob);
		}

		private void applicationController_JobsChanged(bool jobsAdded)
		{
			if (jobsAdded) JobsAdded = jobsAdded;
			UpdateAllJobInfo();
			UpdateJobsCount();
		}

		private void applicationController_JobClosed(object sender, EventArgs e)
		{
			UpdateAllJobInfo();
		}

		#endregion

		/// <summary>
		/// Any entity edit or addition refreshes the job progress figures and counts.
		/// </summary>
		void applicationController_EntityChanged(Entity entity)
		{
			UpdateAllJobInfo();
		}

		void applicationController_EntityAdded(Entity entity)
		{
			UpdateAllJobInfo();
		}

		void _applicationController_EditionChanged(object sender, EventArgs e)
		{
			JobsVisible = _applicationController.Edition.SupportsJobs;
		}

		#region Sync

		private void syncManager_ManualSyncStarted(object sender, EventArgs e)
		{
			// A manual sync start forces the status banner visible in blue and clears stale text.
			// The real text arrives with the next SyncStatusChanged.
			Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(delegate
				{
					SyncState = SyncStates.Active;
					SyncColorState = SyncColorStates.Blue;
					SyncStatusText = "";
					SyncDetailedErrorMessage = "";
					SyncUnsentCount = "";
				});
		}

		private void syncManager_SyncStatusChanged(SyncStatus syncStatus)
		{
			Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(delegate
				{
					// The handler first derives SyncState from the manager's status. An Idle
					// result hides the banner and clears its text.
					SetSyncState();
					if (SyncState == SyncStates.Idle)
					{
						SyncColorState = SyncColorStates.Transparent;
						SyncStatusText = "";
						SyncDetailedErrorMessage = "";
						SyncUnsentCount = "";
					}
					// The banner text is refreshed only while it is visible (color not
					// Transparent). A sync that was not started manually keeps the banner hidden
					// until the user toggles it.
					if (SyncColorState != SyncColorStates.Transparent)
					{
						SetSyncColorStateFromSyncState();
						SyncStatusText = syncStatus.StatusText;
						SyncDetailedErrorMessage = syncStatus.DetailedErrorMessage;
					}

					// Counts are refreshed only when no progress dialog is showing, for example
					// while forms or a project are being removed.
					if (string.IsNullOrEmpty(ProgressDialogText))
					{
						UpdateCollectedFormCount();
						UpdateSyncUnsentCount();
						UpdateProjectCount();
						UpdateJobsCount();
					}
				});
		}

		private void SetSyncColorStateFromSyncState()
		{
			// Each state has its own color: Active is Blue, Complete is Green, a connection error
			// is Orange, any other error is Red, and Idle is Transparent.
			switch (SyncState)
			{
				case SyncStates.Active:
					SyncColorState = SyncColorStates.Blue;
					break;
				case SyncStates.Complete:
					SyncColorState = SyncColorStates.Green;
					break;
				case SyncStates.ConnectionError:
					SyncColorState = SyncColorStates.Orange;
					break;
				case SyncStates.Idle:
					SyncColorState = SyncColorStates.Transparent;
					break;
				case SyncStates.NonConnectionError:
					SyncColorState = SyncColorStates.Red;
					break;
			}
		}

		private void syncManager_SyncCompleted(SyncResult syncResult)
		{
			Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(delegate
				{
					// Hide this if it was shown; the user might have tapped
					// the sync button to show it.
					if (_progressDialogIsForSync) ProgressDialogText = null;

					// actions common to both success and failure
					UpdateProjectNameAndStatus();
					// This does nothing while the banner is hidden (see UpdateSyncUnsentCount).
					UpdateSyncUnsentCount();

					if (!_showingDialog)
					{
						_showingDialog = true;
						// Success or failure is judged from SyncState, which was last set by
						// SyncStatusChanged rather than by syncResult.
						var syncFailure = SyncState == SyncStates.ConnectionError
						                  || SyncState == SyncStates.NonConnectionError;

						if (!syncFailure)
						{
							// Sync succeeded 
							if (_dataManager.Projects.Count == 0)
							{
								// No Projects received during sync
								if (syncResult.InitialProjectDownload)
								{
									// only show alert on initial sync/application startup 
									AlertService.Show("", TerraFlexStrings.NoProjectsWereReceived);
								}
							}
							else if (_dataManager.CurrentProject == null)
							{
								// After a successful sync, with projects present but none open,
								// this picks or asks for a project.
								DoInitialProjectSelection();
							}
							else if (syncResult.CurrentProjectUpdated)
							{
								AlertService.Show("", TerraFlexStrings.CurrentProjectUpdated);
							}
						}
						_showingDialog = false;
					}

					// Need to know whether Job has pending delete when the Sync State button color changes.
					if (_dataManager.CurrentJob != null)
					{
						// This runs whether or not the sync succeeded, so the pending-delete
						// marker follows the latest sync.
						JobHasPendingDelete = _syncManager.JobHasPendingDelete(_dataManager.CurrentJob);
					}

					if (syncResult.SystemSettingsUpdated)
					{
						// Raised on the main thread, after the counts and alerts above.
						OnSystemSettingsUpdated();
					}
				});
		}

		private void syncManager_SyncCountsChanged()
		{
			Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(delegate
				{
					UpdateCollectedFormCount();
					UpdateSyncUnsentCount();
					UpdateProjectCount();
					UpdateJobsCount();
				});
		}

		#endregion

		#region Map cache sync

		void MapCacheDownloader_MapCacheManualSyncStarted(object sender, EventArgs e)
		{
			Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(delegate
				{
					// A manual map cache start makes its text visible in blue. The message arrives
					// with the next status change.
					MapCacheSyncColorState = SyncColorStates.Blue;
					MapCacheSyncStatusText = "";
				});
		}

		void MapCacheDownloader_MapCacheStatusChanged(MapCacheSyncStatus downloadStatus)
		{
			Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(delegate
				{
					// The status is always stored, but the visible text is updated only while the
					// map cache banner is shown.
					_mapCacheSyncStatus = downloadStatus;
					if (_mapCacheSyncColorState != SyncColorStates.Transparent)
					{
						MapCacheSyncStatusText = GetMapCacheSyncStatusText();
					}
					SetCombinedSyncState();
				});
		}

		void MapCacheDownloader_MapCacheSyncCompleted(MapCacheSyncResult downloadResult)
		{
			Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(delegate
				{
					// Clearing the status makes GetMapCacheSyncStatusText return "". It also lets
					// CombinedSyncState fall back to the main sync state.
					_mapCacheSyncStatus = null;
					MapCacheSyncColorState = SyncColorStates.Transparent;
					MapCacheSyncStatusText = GetMapCacheSyncStatusText();
					SetCombinedSyncState();
				});
		}

		string GetMapCacheSyncStatusText()
		{
			if (_mapCacheSyncStatus == null) return "";
			return _mapCacheSyncStatus.Message;
		}

		#endregion

		private void DoInitialProjectSelection()
		{
			// The order of checks: a saved selection that still exists is reopened; otherwise a
			// single project is selected directly; otherwise, with several projects, the list is
			// shown. With zero projects nothing happens.
			var projectCount = _dataManager.Projects.Count;
			ProjectsAdded = false;
			if (_dataManager.Projects.Find(p => p.Name == SelectedProjectName) != null)
			{
				_applicationController.OpenSelectedProjectAndJob();
			}
			else if (projectCount == 1)
			{
				_applicationController.SelectProject(_dataManager.Projects[0].Name);
			}
			else if (projectCount > 1)
			{
				// Only show Project Selection Dialog when
				// there is more than one project to select & that this
				// is the only dialog being shown.
				if (!_showingProjectDialog)
				{
					// The flag blocks a second list from opening. The view resets it through the
					// public ShowingProjectDialog setter.
					_showingProjectDialog = true;
					ViewNavigator.ShowProjectList();
				}
			}
		}

		#region Project info

		private void UpdateAllProjectInfo()
		{
			// This refreshes every project-level value in one pass. It is used at startup, on
			// project open and close, and after a project is removed.
			IsProjectOpen = (_dataManager.CurrentProject != null);
			if (_dataManager.CurrentJob != null)
			{
				IsNotDefaultJob = !_dataManager.CurrentJob.IsDefaultJob;
			}
			else
			{
				IsNotDefaultJob = false;
			}
			UpdateProjectImage();
			UpdateProjectNameAndStatus();
			UpdateProjectCount();
			UpdateJobsCount();
			UpdateCollectedFormCount();
			UpdateSyncUnsentCount();
		}

		private void UpdateProjectImage()
		{
			if (_dataManager.CurrentProject == null)
			{
				ProjectImage = null;
				BlurImage = null;
			}
			else
			{
				ProjectImage = ImageHelper.GetProjectImageData(_dataManager.CurrentProject.ID);
				BlurImage = ImageHelper.GetProjectBlurImageData(_dataManager.CurrentProject.ID);
			}
		}

		private void UpdateProjectNameAndStatus()
		{
			// The first line chooses the label: no projects at all, projects but none open, or the
			// open project's name.
			if (_dataManager.Projects.Count == 0) ProjectName = TerraFlexStrings.NoProjectsReceived;
			else if (_dataManager.CurrentProject == null) ProjectName = TerraFlexStrings.NoProjectSelected;
			else ProjectName = _dataManager.CurrentProject.Name;

			var project = _dataManager.CurrentProject;
			// With no open project the pending-delete marker is always false.
			ProjectHasPendingDelete = (project != null && _syncManager.ProjectHasPendingDelete(project));
		}

		private void UpdateAllJobInfo()
		{
			// A missing or default job shows the placeholder texts and 0 percent.
			// EntitiesThatNeededWork and EntitiesCompleted keep their last values in that case.
			if (_dataManager.CurrentJob == null || _dataManager.CurrentJob.IsDefaultJob)
			{
				JobName = TerraFlexStrings.NoTaskOpen;
				JobStatus = TerraFlexStrings.CollectingForms;
				PercentDone = 0;
				IsNotDefaultJob = false;
				JobHasPendingDelete = false;
			}
			else
			{
				JobName = _dataManager.CurrentJob.Name;
				long workNeeded;
				long completed;
				_dataManager.CurrentJob.GetWorkStatistics(out workNeeded, out completed);
				IsNotDefaultJob = true;
				EntitiesThatNeededWork = workNeeded;
				EntitiesCompleted = completed;

				// Nothing to do counts as finished, which also avoids dividing by zero.
				if (EntitiesThatNeededWork == 0L)
				{
					PercentDone = 100;
				}
				else
				{
					// The cast to float keeps the division from truncating to 0. For example, 3
					// completed out of 8 gives 0.375 * 100, which truncates to 37. Completed above
					// work needed would give a value over 100.
					PercentDone = (int)((float)EntitiesCompleted / EntitiesThatNeededWork * 100);
				}
				JobStatus = TerraFlexStrings.CountOfFormsUpdatedFormat(EntitiesCompleted, EntitiesThatNeededWork);
				// Raised by hand because JobStatusUnfinishedCompleted has no backing field or
				// setter.
				RaisePropertyChanged(() => JobStatusUnfinishedCompleted);

				UpdateCollectedFormCount();
				UpdateSyncUnsentCount();
				UpdateJobsCount();
			}
		}

		private void UpdateProjectCount()
		{
			ProjectCount = _dataManager.Projects.Count.ToString();
		}

		private void UpdateJobsCount()
		{
			if (_dataManager.CurrentProject != null)
			{
				// The count shown is one less than the project's job count. For example, 4 jobs
				// display "3", and a project with no jobs would display "-1".
				JobsCount = (_dataManager.CurrentProject.Jobs.Count - 1).ToString();
			}
			else
			{
				JobsCount = "0";
			}
		}

		private void UpdateCollectedFormCount()
		{
			// Reads the sync manager's current-job entity count, not the DataManager.
			CollectedFormCount = _syncManager.SyncCounts.CurrentJobEntityCount.ToString();
		}

		private void UpdateSyncUnsentCount()
		{
			// Exits early while the banner is hidden, so SyncUnsentCount keeps whatever it last
			// held.
			if (SyncColorState == SyncColorStates.Transparent) return; // no sync text displayed

			var numUnsentEntities = _syncManager.SyncCounts.UnsentEntityCount;
			// A count of 5 gives "5". Zero gives null, so no badge text is shown.
			SyncUnsentCount = numUnsentEntities > 0 ? numUnsentEntities.ToString() : null;
		}

		#endregion

		#region Commands

		/// <summary>
		/// Each command is created on first read and cached in its field, so bindings always see
		/// the same instance.
		/// </summary>
		public RelayCommand ToggleSyncColorCommand
		{
			get { return _toggleSyncColorCommand ?? (_toggleSyncColorCommand = new RelayCommand(ToggleSyncColorState)); }
		}
		RelayCommand _toggleSyncColorCommand;

		private void ToggleSyncColorState()
		{
			// One tap flips the visibility of the main sync text, but only while a sync state
			// other than Idle is present. Showing it reloads the color, text and unsent count from
			// the current status.
			if (SyncState != SyncStates.Idle)
			{
				if (SyncColorState != SyncColorStates.Transparent)
				{
					SyncColorState = SyncColorStates.Transparent;
					SyncStatusText = "";
					SyncDetailedErrorMessage = "";
					SyncUnsentCount = "";
				}
				else
				{
					SetSyncColorStateFromSyncState();
					SyncStatusText = SyncStatus.StatusText;
					SyncDetailedErrorMessage = SyncStatus.DetailedErrorMessage;
					UpdateSyncUnsentCount();
				}
			}

			// The map cache text is toggled in the same tap, but only while a map cache status
			// exists. Showing it always uses Blue.
			if (_mapCacheSyncStatus != null)
			{
				if (MapCacheSyncColorState != SyncColorStates.Transparent)
				{
					MapCacheSyncColorState = SyncColorStates.Transparent;
					MapCacheSyncStatusText = "";
				}
				else
				{
					MapCacheSyncColorState = SyncColorStates.Blue;
					MapCacheSyncStatusText = GetMapCacheSyncStatusText();
				}
			}

			SetCombinedSyncColorState();
		}

		public RelayCommand SelectProjectCommand
		{
			get { return _selectProjectCommand ?? (_selectProjectCommand = new RelayCommand(SelectProject)); }
		}

		private RelayCommand _selectProjectCommand;

		private void SelectProject()
		{
			// The indicator is cleared even when the controller refuses the selection.
			ProjectsAdded = false; // hide new indicator

			string title;
			string message;
			// The controller decides whether selection is allowed and supplies the title and
			// message for the refusal alert.
			if (_applicationController.CanSelectProject(out title, out message))
			{
				ViewNavigator.ShowProjectList();
			}
			else
			{
				AlertService.Show(title, message);
			}
		}

		public RelayCommand RemoveFormsCommand
		{
			get { return _removeFormsCommand ?? (_removeFormsCommand = new RelayCommand(RemoveForms)); }
		}
		RelayCommand _removeFormsCommand;

		private void RemoveForms()
		{
			string title;
			string message;
			bool canContinue;
			// The controller supplies the alert texts and whether removal may go ahead.
			// ShowRemoveFormsMessage picks between a confirmation and a plain alert.
			_applicationController.GetRemoveFormsMessage(out title, out message, out canContinue);
			ShowRemoveFormsMessage(title, message, canContinue);
		}

		public RelayCommand SyncCommand
		{
			get { return _syncCommand ?? (_syncCommand = new RelayCommand(Sync)); }
		}
		RelayCommand _syncCommand;

		private void Sync()
		{
			// A new sync starts only from Idle or an error state. A tap while a sync is Active or
			// Complete is ignored.
			if (SyncState != SyncStates.Active && SyncState != SyncStates.Complete)
			{
				_syncManager.StartSync(true);
			}
		}

		public RelayCommand CreateNewFeatureCommand
		{
			// The controller's method is bound when the command is first created.
			get { return _createNewFeatureCommand ?? (_createNewFeatureCommand = new RelayCommand(_applicationController.CreateNewFeature)); }
		}
		RelayCommand _createNewFeatureCommand;

		public RelayCommand ShowMapCommand
		{
			get { return _showMapCommand ?? (_showMapCommand = new RelayCommand(ViewNavigator.ShowMap)); }
		}
		RelayCommand _showMapCommand;

		public RelayCommand ShowJobListCommand
		{
			get
			{
				// The list command clears the jobs indicator before navigating (see
				// DoTaskSelection).
				return _showJobListCommand ??
				       (_showJobListCommand = new RelayCommand(DoTaskSelection));
			}
		}
		RelayCommand _showJobListCommand;

		public RelayCommand ShowJobDetailCommand
		{
			get
			{
				// DoInfoSelection reads CurrentJob.ID without a null check, so this command must
				// only be used while a job is open.
				return _showJobDetailCommand ??
				       (_showJobDetailCommand = new RelayCommand(DoInfoSelection));
			}
		}
		RelayCommand _showJobDetailCommand;

		public RelayCommand ShowFeatureListCommand
		{
			get { return _showFeatureListCommand ?? (_showFeatureListCommand = new RelayCommand(ViewNavigator.ShowFeatureList)); }
		}
		RelayCommand _showFeatureListCommand;

		public RelayCommand ShowGnssStatusCommand
		{
			get { return _showGnssStatusCommand ?? (_showGnssStatusCommand = new RelayCommand(ViewNavigator.ShowGnssStatus)); }
		}
		RelayCommand _showGnssStatusCommand;

		public RelayCommand ShowSettingsCommand
		{
			get { return _showSettingsCommand ?? (_showSettingsCommand = new RelayCommand(ViewNavigator.ShowSettings)); }
		}
		RelayCommand _showSettingsCommand;

		public RelayCommand ShowAboutCommand
		{
			get { return _showAboutCommand ?? (_showAboutCommand = new RelayCommand(ViewNavigator.ShowAbout)); }
		}
		RelayCommand _showAboutCommand;

		public RelayCommand LogoutCommand
		{
			get { return _logoutCommand ?? (_logoutCommand = new RelayCommand(Logout)); }
		}
		RelayCommand _logoutCommand;

		public RelayCommand RemoveCurrentProjectCommand
		{
			get { return _removeCurrentProjectCommand ?? (_removeCurrentProjectCommand = new RelayCommand(RemoveCurrentProject)); }
		}
		RelayCommand _removeCurrentProjectCommand;

		public RelayCommand ShowDetailedErrorMessageCommand
		{
			get { return _showDetailedErrorMessageCommand ?? (_showDetailedErrorMessageCommand = new RelayCommand(ShowDetailedErrorMessage)); }
		}
		RelayCommand _showDetailedErrorMessageCommand;

		#endregion

		#region Command handlers

		private void Logout()
		{
			// Nothing happens until the user confirms. Declining leaves the session untouched.
			AlertService.Confirm(TerraFlexStrings.SignOut, TerraFlexStrings.DoYouWantToSignOut, delegate(bool confirmed)
				{
					if (confirmed)
					{
						// Set the LoadLastUser flag to false. Otherwise the user will be told that they
						// can't log in offline since an authentication server won't be available.
						SettingsManager.Instance.LoadLastUser = false;
						ViewNavigator.ShowLogin();
						_applicationController.LogOff();
					}
				});
		}

		private void RemoveCurrentProject()
		{
			string title;
			string message;
			bool canContinue;
			// The controller decides whether the open project may be removed. If not, only its
			// message is shown.
			_applicationController.GetProjectDeleteMessage(out title, out message, out canContinue);
			if (canContinue)
			{
				AlertService.Confirm(title, message, DoRemoveCurrentProject);
			}
			else
			{
				AlertService.Show(title, message);
			}
		}

		private void ShowDetailedErrorMessage()
		{
			if (!string.IsNullOrEmpty(SyncDetailedErrorMessage))
			{
				// may be called without initial check for null for binding reasons
				AlertService.Show(TerraFlexStrings.Sync, SyncDetailedErrorMessage);
			}
		}

		#endregion

		public void DoStartupActions()
		{
			// A known data exchange version below "3.0" stops startup. The alert's dismissal signs
			// the user out and returns to login, and the early return skips all sync work.
			var dataExchangeVersion = _applicationController.DataExchangeVersion;
			if (!string.IsNullOrEmpty(dataExchangeVersion))
			{
				_incompatibleDataExchange = VersionNumberComparer.IsVersionLessThan(dataExchangeVersion, "3.0");
				if (_incompatibleDataExchange)
				{
					var error = TerraFlexStrings.IncompatibleCommsVersionFormat(_applicationController.DataExchangeVersion);
					AlertService.Show("", error, () =>
						{
							SettingsManager.Instance.LoadLastUser = false;
							ViewNavigator.ShowLogin();
							_applicationController.LogOff();
						});
					return;
				}
			}

			// Otherwise sync is resumed if suspended, and a sync is started unless the controller
			// reports InitialSync.
			if (_syncManager.Suspended)
			{
				_syncManager.Resume();
			}

			if (!_applicationController.InitialSync)
			{
				_syncManager.StartSync();
			}

			// When connected and authorized, the first project download is covered by a sync-owned
			// progress dialog that syncManager_SyncCompleted hides. When not connected and no
			// valid project is selected, selection runs from local data immediately.
			if (_connectionMonitor.ConnectionStatus == ConnectionStatus.ConnectedAuthorized)
			{
				if (_syncManager.InitialProjectDownload)
				{
					SyncProgressDialogText = TerraFlexStrings.PleaseWaitWhileProjectsAreDownloadedEllipsis;
				}
			}
			else if (string.IsNullOrEmpty(SelectedProjectName))
			{
				DoInitialProjectSelection();
			}
		}

		public void CreateNewFeature(Guid entityDefinitionID)
		{
			_applicationController.CreateNewFeature(entityDefinitionID);
		}

		/// <summary>
		/// Builds the quick-collect entries: recent definitions first, then the rest sorted by
		/// name. When they exceed panelCount, only panelCount - 1 are kept and isMoreButtonRequired
		/// is set. With no open project the list is empty.
		/// </summary>
		public void GetCollectList(int panelCount, out List<EntityDefinition> collectList, out bool isMoreButtonRequired)
		{
			collectList = new List<EntityDefinition>();
			isMoreButtonRequired = false;
			if (_dataManager.CurrentProject != null)
			{
				var recentEntityDefinitions = _applicationController.GetRecentEntityDefinitions();
				var entityDefs = _dataManager.CurrentProject.EntityDefinitions;
				var moreEntityDefs = entityDefs.Where((entityDef) => !recentEntityDefinitions.Contains(entityDef)).ToList();
				moreEntityDefs.Sort(
					delegate(EntityDefinition e1, EntityDefinition e2) { return e1.Name.CompareTo(e2.Name); });
				collectList.AddRange(recentEntityDefinitions);
				collectList.AddRange(moreEntityDefs);

				// If there are more features to be shown than the user wants,
				// show a 'more' button display.
				if (collectList.Count > panelCount)
				{
					isMoreButtonRequired = true;
					// One slot is left for the "more" button. For example, panelCount 4 with 8
					// definitions keeps the first 3 and removes 5. The first 3 are the recent ones
					// when at least 3 exist. panelCount must be at least 1, or RemoveRange gets a
					// negative index.
					var keep = panelCount - 1;
					var remove = collectList.Count - keep;
					collectList.RemoveRange(keep, remove);
				}
				// Restore entity definition alphabetical order 
				collectList.Sort(
					delegate(EntityDefinition e1, EntityDefinition e2) { return e1.Name.CompareTo(e2.Name); });
			}
		}

		private void ShowRemoveFormsMessage(string title, string message, bool canContinue)
		{
			if (canContinue)
			{
				AlertService.Confirm(title, message, DoRemoveForms);
			}
			else
			{
				AlertService.Show(title, message);
			}
		}

		private void DoRemoveForms(bool confirmed)
		{
			// Removal runs on a new thread while the progress dialog is shown. RemoveFormsTask
			// hides the dialog from the main thread when it finishes.
			if (confirmed)
			{
				var thread = new System.Threading.Thread(RemoveFormsTask);
				thread.Start();
				ProgressDialogText = TerraFlexStrings.RemovingFormsEllipsis;
			}
		}

		private void RemoveFormsTask()
		{
			// This runs on the worker thread. Only the UI updates that follow are queued to the
			// main thread.
			_applicationController.RemoveForms();
			Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(delegate
				{
					ProgressDialogText = null;
					UpdateCollectedFormCount();
				});
		}

		private void DoRemoveCurrentProject(bool confirmed)
		{
			if (confirmed)
			{
				var thread = new System.Threading.Thread(RemoveCurrentProjectTask);
				thread.Start();
				ProgressDialogText = TerraFlexStrings.RemovingProjectEllipsis;
			}
		}

		private void RemoveCurrentProjectTask()
		{
			// After the project is removed, the display is refreshed and another project is chosen
			// or offered through DoInitialProjectSelection.
			_applicationController.RemoveCurrentProject();
			Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(delegate
				{
					ProgressDialogText = null;
					UpdateAllProjectInfo();
					DoInitialProjectSelection();
				});
		}

		private void DoTaskSelection()
		{
			JobsAdded = false; // hide new indicator
			ViewNavigator.ShowJobList();
		}

		private void DoInfoSelection()
		{
			ViewNavigator.ShowJobDetail(_dataManager.CurrentJob.ID);
		}

		/// <summary>
		/// A plain public delegate field. OnSystemSettingsUpdated invokes it after a sync whose
		/// result reports updated system settings.
		/// </summary>
		public EventHandler SystemSettingsUpdated;

		private void OnSystemSettingsUpdated()
		{
			if (SystemSettingsUpdated != null)
			{
				SystemSettingsUpdated(this, EventArgs.Empty);
			}
		}
	}
}
