/*
 * Home-screen view model that mirrors the state of the application controller, data manager, sync
 * manager and connection monitor into bindable properties, and exposes navigation and action
 * commands built with MvvmLight's RelayCommand. Initialize fills in project, user and job values
 * and then subscribes to controller, settings, sync and connection events; Cleanup removes the
 * same handlers, so the two calls must be paired. Handlers for sync and connection events post
 * their work through IMainThreadInvoker before touching properties. Project and form removals run
 * on a new thread while ProgressDialogText shows a message, and the text is cleared on the main
 * thread afterwards. DoStartupActions is a separate entry point that checks the data exchange
 * version, starts sync and chooses an initial project.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using Brimeto.MGISSDK.Utilities;
using Brimeto.MGISSDK.Data.Field;
using Brimeto.OBVANEX.Resources;


namespace Brimeto.OBVANEX.FieldApp.Common
{
    public class FIHomeViewModel: ViewModelBaseEx
    {
        private static FIHomeViewModel _instance;

        
        /// <summary>
        /// These fields hold the singleton instances present when the view model is constructed;
        /// being readonly, they are never re-read from the singletons afterwards.
        /// </summary>
        private readonly ApplicationController _applicationController = ApplicationController.Instance;
        private readonly SettingsManager _settingsManager = SettingsManager.Instance;
        private readonly DataManager _dataManager = ApplicationController.Instance.DataManager;
        private readonly SyncManager _syncManager = ApplicationController.Instance.SyncManager;
        private readonly ConnectionMonitor _connectionMonitor = ApplicationController.Instance.ConnectionMonitor;

        /// <summary>
        /// Starts true so that a missing or empty version string in DoStartupActions counts as
        /// compatible; only a failed version comparison sets it to false.
        /// </summary>
        private bool _isNewDataExchange = true;
        public bool IsNewDataExchange { get { return _isNewDataExchange; } }

        /// <summary>
        /// Set around the dialog and auto-open block in syncManager_SyncCompleted; a completion
        /// handled while it is true skips that block but still refreshes pending-delete state and
        /// settings notifications.
        /// </summary>
        private bool _showingDialog;

        #region ctor
        /// <summary>
        /// SimpleIoc picks this constructor when it creates the view model, which fixes the base
        /// key to "FIHomeView".
        /// </summary>
        [PreferredConstructor]
        public FIHomeViewModel() : base("FIHomeView") {}

        /// <summary>
        /// Lets a caller supply a different view key to the base class.
        /// </summary>
        public FIHomeViewModel(string key) : base(key) {}
        #endregion

        #region Project and Job Info

        /// <summary>
        /// Builds a new list on every read by walking _dataManager.Projects and sorting with the
        /// default string comparer; duplicate names are kept, so each access (including from
        /// SelectedProjectName and DoInitialProjectSelection) repeats this work.
        /// </summary>
        public List<string> ProjectNames
        {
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
        /// Returns the stored selection only when a project of that name exists now; for example, a
        /// stored "North" with projects ["East", "West"] yields an empty string, which
        /// DoStartupActions treats as no selection.
        /// </summary>
        public string SelectedProjectName
        {
            get
            {
                // make sure selected project is also in project list
                var selectedProjectName = _settingsManager.SelectedProjectName;
                if (!ProjectNames.Contains(selectedProjectName))
                    selectedProjectName = string.Empty;

                return selectedProjectName;
            }
        }

        private string _progressDialogText;
        /// <summary>
        /// Any direct assignment marks the dialog as not belonging to a sync, so a later sync
        /// completion will not clear it; null or empty means no dialog is showing, which
        /// syncManager_SyncStatusChanged checks.
        /// </summary>
        public string ProgressDialogText
        {
            get { return _progressDialogText; }
            set
            {
                _progressDialogText = value;
                _progressDialogIsForSync = false;
                RaisePropertyChanged(()=>ProgressDialogText);
                Log.Instance.Debug("Progress Text Set to: " + _progressDialogText);
            }
        }
        private bool _progressDialogIsForSync;
        /// <summary>
        /// Assigns through ProgressDialogText, which clears the sync flag, and only then sets the
        /// flag; reversing the two lines would leave the flag false and the sync dialog would never
        /// be cleared by syncManager_SyncCompleted.
        /// </summary>
        private string SyncProgressDialogText
        {
            set
            {
                ProgressDialogText = value;
                _progressDialogIsForSync = true;
            }
        }

        private string _projectName;
        public string ProjectName
        {
            get { return _projectName; }
            set
            {
                _projectName = value;
                RaisePropertyChanged(() => ProjectName);
            }
        }

        private byte[] _projectImage;
        public byte[] ProjectImage
        {
            get { return _projectImage; }
            set
            {
                _projectImage = value;
                RaisePropertyChanged(() => ProjectImage);
            }
        }

        private string _jobName;
        public string JobName
        {
            get { return _jobName; }
            set
            {
                _jobName = value;
                RaisePropertyChanged(() => JobName);
            }
        }

        private string _jobStatus;
        public string JobStatus
        {
            get { return _jobStatus; }
            set
            {
                _jobStatus = value;
                RaisePropertyChanged(() => JobStatus);
            }
        }
        /// <summary>
        /// This backing field and _entitiesCompleted are also the out targets of GetWorkStatistics
        /// in UpdateAllJobInfo, which writes them without notification before the properties are
        /// reassigned.
        /// </summary>
        private long _entitiesThatNeededWork;
        public long EntitiesThatNeededWork
        {
            get { return _entitiesThatNeededWork; }
            set
            {
                _entitiesThatNeededWork = value;
                RaisePropertyChanged(() => EntitiesThatNeededWork);
            }
        }

        private long _entitiesCompleted;
        public long EntitiesCompleted
        {
            get { return _entitiesCompleted; }
            set
            {
                _entitiesCompleted = value;
                RaisePropertyChanged(() => EntitiesCompleted);
            }
        }

        /// <summary>
        /// Holds 0 to 100 as computed in UpdateAllJobInfo; the getter logs every read at debug
        /// level.
        /// </summary>
        private int _percentDone;
        public int PercentDone
        {
            get
            {
                Log.Instance.Debug("PercentDone Get Called: " + _percentDone);
                return _percentDone;
            }
            set
            {
                _percentDone = value;
                RaisePropertyChanged(() => PercentDone);
            }
        }

        private string _collectedFormCount;
        public string CollectedFormCount
        {
            get { return _collectedFormCount; }
            set
            {
                _collectedFormCount = value;
                RaisePropertyChanged(() => CollectedFormCount);
            }
        }



        private bool _projectHasPendingDelete;
        public bool ProjectHasPendingDelete
        {
            get { return _projectHasPendingDelete; }
            set
            {
                // Unchanged values return early, so bindings are notified only on a real change;
                // the same guard appears in the other pending-delete and sync properties.
                if (_projectHasPendingDelete == value)
                    return;

                _projectHasPendingDelete = value;
                RaisePropertyChanged(()=>ProjectHasPendingDelete);
            }
        }

        private bool _jobHasPendingDelete;
        public bool JobHasPendingDelete
        {
            get { return _jobHasPendingDelete; }
            set
            {
                if (_jobHasPendingDelete == value)
                    return;

                _jobHasPendingDelete = value;
                RaisePropertyChanged(() => JobHasPendingDelete);
            }
        }


        private bool _isProjectOpen;
        public bool IsProjectOpen
        {
            get { return _isProjectOpen; }
            set
            {
                _isProjectOpen = value;
                RaisePropertyChanged(() => IsProjectOpen);
            }
        }
        #endregion

        #region Sync Info

       
        /// <summary>
        /// Updated from sync status events and forced false on sync completion;
        /// BackgroundSyncCommand ignores taps while it is true.
        /// </summary>
        private bool _syncIsActive;
        public bool SyncIsActive
        {
            get { return _syncIsActive; }
            set
            {
                if (_syncIsActive == value)
                    return;

                _syncIsActive = value;
                RaisePropertyChanged(() => SyncIsActive);
            }
        }

        private string _syncStatusText;
        public string SyncStatusText
        {
            get { return _syncStatusText; }
            set
            {
                if (_syncStatusText == value)
                    return;

                _syncStatusText = value;
                RaisePropertyChanged(() => SyncStatusText);
            }
        }

        /// <summary>
        /// Kept as a string so the view can receive null when nothing is unsent;
        /// UpdateSyncStatusAndCount sets it to null for a count of zero.
        /// </summary>
        private string _syncUnsentCount;
        public string SyncUnsentCount
        {
            get { return _syncUnsentCount; }
            set
            {
                if (_syncUnsentCount == value)
                    return;

                _syncUnsentCount = value;
                RaisePropertyChanged(() => SyncUnsentCount);
            }
        }

        #endregion

        #region User Info

        private string _user;
        public string User
        {
            get { return _user; }
            set
            {
                _user = value;
                RaisePropertyChanged(() => User);
            }
        }

        private string _organization;
        public string Organization
        {
            get { return _organization; }
            set
            {
                _organization = value;
                RaisePropertyChanged(() => Organization);
            }
        }

        /// <summary>
        /// In trial mode the user name is replaced by a fixed label, while the organization always
        /// comes from the last entered settings value.
        /// </summary>
        private void UpdateUserInfo()
        {
            if (_applicationController.TrialModeEnabled)
            {
                User = "Trial User";
            }
            else
            {
                User = _settingsManager.LastEnteredUserName;
            }
            Organization = _settingsManager.LastEnteredOrganizationName;
        }

        #endregion

        #region Buttons
       

        private RelayCommand _selectProjectCommand;
        public RelayCommand SelectProjectCommand
        {
            get
            {
                // Commands are created on first access and cached, so every binding receives the
                // same instance.
                return _selectProjectCommand ??
                       (_selectProjectCommand = new RelayCommand(() =>
                           {
                                string title;
                                string message;

                                // The controller supplies both the verdict and the alert text
                                // through out parameters; when selection is refused the alert is
                                // shown and no navigation happens.
                                bool canSelectProject = _applicationController.CanSelectProject(out title, out message);

                                if (!canSelectProject)
                                {
                                    AlertService.Show(title, message);
                                    return;
                                }

                                ViewNavigator.ShowProjectList();                               
                           }));
            }
        }

        private RelayCommand _removeFormsCommand;
        public RelayCommand RemoveFormsCommand
        {
            get
            {
                return _removeFormsCommand ?? (_removeFormsCommand = new RelayCommand(() =>
                    {
                        string title, message;
                        bool canContinue;
                        // The controller decides whether removal may proceed and supplies the
                        // wording; ShowRemoveFormsMessage turns that into a confirmation or a
                        // plain alert.
                        _applicationController.GetRemoveFormsMessage(out title, out message, out canContinue);

                        ShowRemoveFormsMessage(title, message, canContinue);
                    }));
            }
        }

        private RelayCommand _backgroundSyncCommand;
        public RelayCommand BackgroundSyncCommand
        {
            get
            {
                return _backgroundSyncCommand ?? (_backgroundSyncCommand = new RelayCommand(() =>
                {

                    // Taps during an active sync are ignored; passing manualSync true makes sync
                    // errors surface as an alert in syncManager_SyncCompleted, where non-manual
                    // syncs only alert on critical errors.
                    if (SyncIsActive)
                    { return; }

                    _syncManager.StartSync(manualSync: true);
                }));
            }
        }

        /// <summary>
        /// When removal is allowed, the user's answer is delivered to DoRemoveForms; otherwise the
        /// message is only informational and nothing is removed.
        /// </summary>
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

        /// <summary>
        /// Only a confirmed answer starts the background removal; the progress text is set right
        /// after the thread starts and is cleared by RemoveFormsTask through a main-thread post.
        /// </summary>
        private void DoRemoveForms(bool confirmed)
        {
            if (confirmed)
            {
                var thread = new System.Threading.Thread(RemoveFormsTask);
                thread.Start();

                ProgressDialogText = "Removing Forms";
            }
        }
        /// <summary>
        /// Runs on the worker thread; the dialog reset and form count refresh are posted to the
        /// main thread because they raise property change notifications for the view.
        /// </summary>
        private void RemoveFormsTask()
        {
            _applicationController.RemoveForms();

            Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
            {
                ProgressDialogText = null;
                UpdateCollectedFormCount();
            });
        }
        private RelayCommand _removeCurrentProjectCommand;
        public RelayCommand RemoveCurrentProjectCommand
        {
            get
            {
                // Same confirm-or-inform pattern as form removal, with the controller supplying
                // the delete message and whether deletion may proceed.
                return _removeCurrentProjectCommand ?? (_removeCurrentProjectCommand = new RelayCommand(() =>
                    {
                        string title, message;
                        bool canContinue;
                        _applicationController.GetProjectDeleteMessage(out title, out message, out canContinue);
                        if (canContinue)
                        {
                            AlertService.Confirm(title, message, DoRemoveCurrentProject);
                        }
                        else
                        {
                            AlertService.Show(title, message);
                        }
                    }));
            }
        }
        private void DoRemoveCurrentProject(bool confirmed)
        {
            if (confirmed)
            {
                var thread = new System.Threading.Thread(RemoveCurrentProjectTask);
                thread.Start();

                ProgressDialogText = "Removing project...";
            }
        }
        /// <summary>
        /// After the project is removed, all project properties are refreshed and
        /// DoInitialProjectSelection then opens a remaining project automatically or shows the
        /// project list.
        /// </summary>
        private void RemoveCurrentProjectTask()
        {
            _applicationController.RemoveCurrentProject();

            Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
            {
                ProgressDialogText = null;
                UpdateAllProjectInfo();
                DoInitialProjectSelection();
            });
        }

        /// <summary>
        /// Public delegate field raised only when a sync result reports updated system settings;
        /// the null check skips the call when nobody has subscribed.
        /// </summary>
        public EventHandler SystemSettingsUpdated;
        private void OnSystemSettingsUpdated()
        {
            if (SystemSettingsUpdated == null)
                return;

            SystemSettingsUpdated(this, EventArgs.Empty);
        }

        private RelayCommand _createNewFeatureCommand;
        public RelayCommand CreateNewFeatureCommand
        {
            get
            {
                // Binds the controller's CreateNewFeature method directly, so the command has no
                // checks of its own.
                return _createNewFeatureCommand ?? (_createNewFeatureCommand = new RelayCommand(_applicationController.CreateNewFeature));
            }
        }

        private RelayCommand _showMapCommand;
        public RelayCommand ShowMapCommand
        {
            get
            {
                return _showMapCommand ?? (_showMapCommand = new RelayCommand(ViewNavigator.ShowMap));
            }
        }

        private RelayCommand _showJobListCommand;
        public RelayCommand ShowJobListCommand
        {
            get
            {
                return _showJobListCommand ?? (_showJobListCommand = new RelayCommand(DoTaskSelection));
            }
        }

        private RelayCommand _showJobDetailCommand;
        public RelayCommand ShowJobDetailCommand
        {
            get
            {
                return _showJobDetailCommand ?? (_showJobDetailCommand = new RelayCommand(DoInfoSelection));
            }
        }

        public void DoTaskSelection()
        {
            ViewNavigator.ShowJobList();
        }

        /// <summary>
        /// Does nothing when no job is open or the open job is the default job; otherwise navigates
        /// to the detail view for the current job's ID.
        /// </summary>
        public void DoInfoSelection()
        {
            if (_dataManager.CurrentJob != null && !_dataManager.CurrentJob.IsDefaultJob) 
                ViewNavigator.ShowJobDetail(_dataManager.CurrentJob.ID);
        }

        private RelayCommand _showFeatureListCommand;
        public RelayCommand ShowFeatureListCommand
        {
            get
            {
                return _showFeatureListCommand ?? (_showFeatureListCommand = new RelayCommand(() =>
                           {
                               // Checks run in order: a missing project is reported first, then a
                               // missing or default job, and only a real job opens the feature
                               // list.
                               if (_dataManager.CurrentProject == null)
                               {
                                   AlertService.Show(TerraFlexStrings.FI_CannotInspect, TerraFlexStrings.SelectProjectFirst);
                               }
                               else if (_dataManager.CurrentJob == null || _dataManager.CurrentJob.IsDefaultJob)
                               {
                                   AlertService.Show(TerraFlexStrings.FI_CannotInspect, TerraFlexStrings.FI_NoJobSelected);
                               }
                               else
                               {
                                   ViewNavigator.ShowFeatureList();
                               }
                           }));
            }
        }

        private RelayCommand _showGnssStatusCommand;
        public RelayCommand ShowGnssStatusCommand
        {
            get
            {
                return _showGnssStatusCommand ?? (_showGnssStatusCommand = new RelayCommand(ViewNavigator.ShowGnssStatus));
            }
        }

        private RelayCommand _showSettingsCommand;
        public RelayCommand ShowSettingsCommand
        {
            get
            {
                return _showSettingsCommand ?? (_showSettingsCommand = new RelayCommand(ViewNavigator.ShowSettings));
            }
        }

        private RelayCommand _showAboutCommand;
        public RelayCommand ShowAboutCommand
        {
            get
            {
                return _showAboutCommand ?? (_showAboutCommand = new RelayCommand(ViewNavigator.ShowAbout));
            }
        }

        private RelayCommand _logoutCommand;
        public RelayCommand LogoutCommand
        {
            get
            {
                return _logoutCommand ?? (_logoutCommand = new RelayCommand(Logout));
            }
        }
        #endregion
    
        /// <summary>
        /// Refreshes project, user and job values before subscribing; each call adds every handler
        /// again, so Initialize must be matched by Cleanup to avoid duplicate handling.
        /// </summary>
        public override void Initialize(object data)
        {
            UpdateAllProjectInfo();
            UpdateUserInfo();
            UpdateAllJobInfo();
            _applicationController.UserLoggedIn += applicationController_UserLoggedIn;
            _applicationController.ProjectOpened += applicationController_ProjectOpened;
            _applicationController.ProjectClosed += applicationController_ProjectClosed;
            _applicationController.JobOpened += applicationController_JobOpened;
            _applicationController.JobClosed += applicationController_JobClosed;
            _applicationController.EntityChanged += applicationController_EntityChanged;
            _applicationController.EntityAdded += applicationController_EntityAdded;
            _settingsManager.SettingsChanged += settingsManager_SettingsChanged;
            _syncManager.SyncStatusChanged += syncManager_SyncStatusChanged;
            _syncManager.SyncCompleted += syncManager_SyncCompleted;
            _syncManager.SyncCountsChanged += syncManager_SyncCountsChanged;
            _connectionMonitor.ConnectionStatusChanged += connectionMonitor_ConnectionStatusChanged;
        }

        private void settingsManager_SettingsChanged(object sender, SettingsChangedEventArgs e)
        {
            // Only a change to the organization name key refreshes user info; other changed keys
            // are ignored here.
            if (e.ChangedKeys.Contains("LastEnteredOrganizationName"))
                UpdateUserInfo();
        }

        /// <summary>
        /// Removes exactly the handlers added in Initialize.
        /// </summary>
        public override void Cleanup()
        {
            _applicationController.UserLoggedIn -= applicationController_UserLoggedIn;
            _applicationController.ProjectOpened -= applicationController_ProjectOpened;
            _applicationController.ProjectClosed -= applicationController_ProjectClosed;
            _applicationController.JobOpened -= applicationController_JobOpened;
            _applicationController.JobClosed -= applicationController_JobClosed;
            _applicationController.EntityChanged -= applicationController_EntityChanged;
            _applicationController.EntityAdded -= applicationController_EntityAdded;
            _settingsManager.SettingsChanged -= settingsManager_SettingsChanged;
            _syncManager.SyncStatusChanged -= syncManager_SyncStatusChanged;
            _syncManager.SyncCompleted -= syncManager_SyncCompleted;
            _syncManager.SyncCountsChanged -= syncManager_SyncCountsChanged;
            _connectionMonitor.ConnectionStatusChanged -= connectionMonitor_ConnectionStatusChanged;
        }

        /// <summary>
        /// Runs in a fixed order: version check, sync resume and start, initial project handling,
        /// then the job completion prompt; an incompatible version stops before sync is started.
        /// </summary>
        public void DoStartupActions()
        {
            // check DataExchange version for compatibility
            var dataExchangeVersion = _applicationController.DataExchangeVersion;
            // A null or empty version skips the check; otherwise the version is compared with the
            // "2.4" minimum, and a failing comparison shows the alert and returns.
            if (!string.IsNullOrEmpty(dataExchangeVersion))
            {
                _isNewDataExchange = VersionNumberComparer.IsVersionGreaterThanOrEqualTo(dataExchangeVersion, "2.4");
                if (!_isNewDataExchange)
                {
                    // The alert's callback turns off loading the last user, navigates to login and
                    // then logs off, so the next start does not sign the same user in again.
                    AlertService.Show("DataExchange Error", "Incompatible DataExchange version: " + _applicationController.DataExchangeVersion + ". Please log in again.", () =>
                    {
                        //log off and set _loadLastUser to false so that there's no login looping
                        _settingsManager.LoadLastUser = false;
                        ViewNavigator.ShowLogin();
                        _applicationController.LogOff();
                    });
                    return;
                }
            }

            //may have caused Sync to be suspended if orgName was entered for the first time
            if (_syncManager.Suspended)
                _syncManager.Resume();

            // Started without the manual flag, so in syncManager_SyncCompleted only critical
            // errors from this sync produce an alert.
            _syncManager.StartSync();

            // regardless, make sure CurrentProject is the same as SelectedProject
            if (_connectionMonitor.ConnectionStatus == ConnectionStatus.ConnectedAuthorized)
            {
                if (_syncManager.InitialProjectDownload)
                    SyncProgressDialogText = TerraFlexStrings.PleaseWaitWhileProjectsAreDownloadedEllipsis;
            }
            else if (string.IsNullOrEmpty(SelectedProjectName))
            {
                DoInitialProjectSelection();
            }

            // Runs whatever the connection state, so the completion prompt can appear alongside
            // the download dialog.
            CheckIfJobIsComplete();
        }

        private void applicationController_UserLoggedIn(object sender, EventArgs e)
        {
            UpdateUserInfo();
        }

        private void applicationController_ProjectOpened(object sender, ObjectEventArgs e)
        {
            UpdateAllProjectInfo();
        }

        private void applicationController_ProjectClosed(object sender, EventArgs e)
        {
            UpdateAllProjectInfo();
        }

        /// <summary>
        /// Pending-delete state for a job is looked up when a job opens; UpdateAllJobInfo resets it
        /// to false for no job or the default job.
        /// </summary>
        private void applicationController_JobOpened(object sender, ObjectEventArgs e)
        {
            UpdateAllJobInfo();
            JobHasPendingDelete = _syncManager.JobHasPendingDelete(_dataManager.CurrentJob);
        }

        private void applicationController_JobClosed(object sender, EventArgs e)
        {
            UpdateAllJobInfo();
        }

        private void applicationController_EntityChanged(Entity entity)
        {
            UpdateAllJobInfo();
        }

        /// <summary>
        /// After refreshing job values, a new entity whose definition's ApplicationData is
        /// "Feature" leads straight to the inspection list for that entity's ID.
        /// </summary>
        private void applicationController_EntityAdded(Entity entity)
        {
            UpdateAllJobInfo();
            if (entity.Definition.ApplicationData == "Feature")
            {
                ViewNavigator.ShowFIInspectionList(entity.ID);
            }
        }

        /// <summary>
        /// SyncIsActive is always updated, but form and sync counts are not refreshed while a
        /// progress dialog is showing.
        /// </summary>
        private void syncManager_SyncStatusChanged(SyncStatus syncStatus)
        {
            Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
            {
                SyncIsActive = syncStatus.SyncIsActive;

                if (!string.IsNullOrEmpty(ProgressDialogText))
                    return;

                UpdateCollectedFormCount();
                UpdateSyncStatusAndCount();
            });
        }

        /// <summary>
        /// On the main thread this marks sync inactive, refreshes the project name, clears only a
        /// sync-owned progress dialog, then handles alerts and automatic project or job opening.
        /// </summary>
        private void syncManager_SyncCompleted(SyncResult syncResult)
        {
            Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
            {
                SyncIsActive = false;

                UpdateProjectNameAndStatus();

                if (_progressDialogIsForSync)
                    ProgressDialogText = null;

                // An error counts as having occurred when the short error message is non-empty;
                // sync status and counts are refreshed only in that case here.
                var errorMessage = syncResult.ErrorInfo.GetShortErrorMessage();
                var errorOccurred = !string.IsNullOrEmpty(errorMessage);

                if (errorOccurred)
                    UpdateSyncStatusAndCount();

                if (!_showingDialog)
                {
                    _showingDialog = true;

                    // Only the first matching branch runs: error alert, no-projects alert after an
                    // initial download, automatic project selection when none is open, or the
                    // project-updated alert.
                    if (errorOccurred)
                    {
                        //only show if it was a manual sync, or if there was a critical error
                        if (syncResult.ManualSync || syncResult.ErrorInfo.CriticalErrorOccurred)
                            AlertService.Show("Sync", errorMessage);
                    }
                    else if (_dataManager.Projects.Count == 0)
                    {
                        // project download is complete, initial or otherwise
                        if (syncResult.InitialProjectDownload)
                        {                            
                            AlertService.Show(TerraFlexStrings.FI_NoProjects, TerraFlexStrings.NoProjectsReceived);
                        }
                    }
                    else if (_dataManager.CurrentProject == null)
                    {
                        DoInitialProjectSelection();
                    }
                    else if (syncResult.CurrentProjectUpdated)
                    {                        
                        AlertService.Show(TerraFlexStrings.FI_CurrentProjectUpdatedTitle, TerraFlexStrings.CurrentProjectUpdated);
                    }

                    // if there only 1 non-default job, open it automatically here
                    if ((_dataManager.CurrentProject != null && _dataManager.CurrentJob == null) || 
                        (_dataManager.CurrentJob != null && _dataManager.CurrentJob.IsDefaultJob))
                    {
                        ApplicationController.Instance.OpenSelectedProjectAndJob();

                        if (_dataManager.CurrentJob == null || _dataManager.CurrentJob.IsDefaultJob)
                        {
                            var jobs = _dataManager.CurrentProject.Jobs.Where(s => !s.IsDefaultJob).ToList();
                            if (jobs.Count == 1)
                            {
                                _applicationController.OpenJob(jobs[0]);
                            }
                        }
                    }

                    _showingDialog = false;
                }
                // Sits outside the _showingDialog guard, so pending-delete state is refreshed for
                // every completion that leaves a job open.
                if (_dataManager.CurrentJob != null)
                    JobHasPendingDelete = _syncManager.JobHasPendingDelete(_dataManager.CurrentJob);

                // Raised last, after project and job state has been updated, so subscribers see
                // the results of this sync.
                if (syncResult.SystemSettingsUpdated)
                    OnSystemSettingsUpdated();
            });
        }

        /// <summary>
        /// Posts the form count and sync status refresh to the main thread; unlike the status
        /// handler it refreshes even while a progress dialog is showing.
        /// </summary>
        private void syncManager_SyncCountsChanged()
        {
            Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
            {
                UpdateCollectedFormCount();
                UpdateSyncStatusAndCount();
            });
        }

        private void connectionMonitor_ConnectionStatusChanged(ConnectionStatus from, ConnectionStatus to)
        {
            Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
            {
                UpdateSyncStatusAndCount();
            });
        }

        /// <summary>
        /// Priority is: an existing selected project is opened; otherwise a single project is
        /// selected by name; otherwise more than one project shows the list; zero projects does
        /// nothing. For example, selection "North" missing from ["East"] selects "East".
        /// </summary>
        private void DoInitialProjectSelection()
        {
            var projectCount = _dataManager.Projects.Count;

            // if selected project is found, open it automatically
            if (_dataManager.Projects.Find(p => p.Name == SelectedProjectName) != null)
            {
                _applicationController.OpenSelectedProjectAndJob();
                return;
            }

            // if exactly 1 project, open it automatically
            if (projectCount == 1)
            {
                _applicationController.SelectProject(_dataManager.Projects[0].Name);
                return;
            }

            // if multiple projects, allow user to select
            if (projectCount > 1)
            {
                ViewNavigator.ShowProjectList();
            }
        }

        
        /// <summary>
        /// Refreshes every project-dependent property; UpdateProjectNameAndStatus also recomputes
        /// the project's pending-delete flag.
        /// </summary>
        private void UpdateAllProjectInfo()
        {
            IsProjectOpen = _dataManager.CurrentProject != null;
            UpdateProjectImage();
            UpdateProjectNameAndStatus();
            UpdateCollectedFormCount();
            UpdateSyncStatusAndCount();
        }

        /// <summary>
        /// With no open project the image is cleared to null; otherwise its bytes are loaded by
        /// project ID on every refresh.
        /// </summary>
        private void UpdateProjectImage()
        {
            if (_dataManager.CurrentProject == null)
            {
                ProjectImage = null;
                return;
            }

            ProjectImage = ImageHelper.GetProjectImageData(_dataManager.CurrentProject.ID);
        }

        /// <summary>
        /// The name falls back to a no-projects text when the list is empty, then to a no-selection
        /// text when nothing is open; pending delete is false whenever no project is open.
        /// </summary>
        private void UpdateProjectNameAndStatus()
        {
            if (_dataManager.Projects.Count == 0)
            {
                ProjectName = TerraFlexStrings.NoProjectsReceived;
            }
            else if (_dataManager.CurrentProject == null)
            {
                ProjectName = TerraFlexStrings.NoProjectSelected;
            }
            else
            {
                ProjectName = _dataManager.CurrentProject.Name;
            }

            var project = _dataManager.CurrentProject;
            ProjectHasPendingDelete = project != null && _syncManager.ProjectHasPendingDelete(project);
        }

        private void UpdateAllJobInfo()
        {
            // No job and the default job are treated alike: the name shows a placeholder chosen by
            // project state, progress and status are zeroed, and pending delete is cleared.
            if (_dataManager.CurrentJob == null || _dataManager.CurrentJob.IsDefaultJob)
            {
                if (_dataManager.CurrentProject == null)
                {
                    JobName = "";
                }
                else if (_dataManager.CurrentProject.Jobs.Where(s => !s.IsDefaultJob).Count() == 0)
                {
                    JobName = TerraFlexStrings.FI_NoJobsReceived;
                }
                else
                {
                    JobName = TerraFlexStrings.FI_SelectJob;
                }

                PercentDone = 0;
                JobStatus = "";
                JobHasPendingDelete = false;
            }
            else
            {
                JobName = _dataManager.CurrentJob.Name;
                // GetWorkStatistics writes the backing fields directly without notification; the
                // next two assignments go through the setters to notify the view.
                _dataManager.CurrentJob.GetWorkStatistics(out _entitiesThatNeededWork, out _entitiesCompleted);

                EntitiesThatNeededWork = _entitiesThatNeededWork;
                EntitiesCompleted = _entitiesCompleted;

                // Zero entities needing work counts as fully done; otherwise 3 completed of 8
                // gives 3 / 8 * 100 = 37.5, truncated to 37 by the int cast.
                if (EntitiesThatNeededWork == 0)
                {
                    PercentDone = 100;
                }
                else
                {
                    PercentDone = (int)((float)EntitiesCompleted / EntitiesThatNeededWork * 100);
                }
                // Produces text such as "3 / 8", completed first.
                JobStatus = EntitiesCompleted + " / " + EntitiesThatNeededWork;

               
                UpdateCollectedFormCount();
                UpdateSyncStatusAndCount();
            }            
        }

        private void UpdateCollectedFormCount()
        {
            CollectedFormCount = GetFIFeatureCount();
        }


        /// <summary>
        /// Counts the current job's entities whose definition ID is not the destination of any
        /// relationship definition; Distinct before ToDictionary avoids duplicate keys, so
        /// destinations {D1, D1, D2} become {D1, D2}, and entities with definitions D1, F, F, D2
        /// count 2; with no project or job the result is an empty string.
        /// </summary>
        private string  GetFIFeatureCount()
        {
            var featureCount = String.Empty;

            if (_dataManager.CurrentProject != null && _dataManager.CurrentJob != null)
            {
                var relationshipDefinitions = _dataManager.CurrentProject.RelationshipDefinitions;
                var nonFeatureDefIds = relationshipDefinitions.Select(r =>  r.DestinationID).Distinct().ToDictionary(s => s, s => s);

                var jobEntities = _dataManager.CurrentJob.Entities;
                var featureEntityCount = jobEntities.Where(e => !nonFeatureDefIds.ContainsKey(e.DefinitionID)).Count();
                featureCount = featureEntityCount.ToString();
            }
            return featureCount;
        }

        /// <summary>
        /// A zero unsent count becomes null rather than "0".
        /// </summary>
        private void UpdateSyncStatusAndCount()
        {
            SyncStatusText = _syncManager.SyncStatus.StatusText;

            var unsentCount = _syncManager.SyncCounts.UnsentEntityCount;
            SyncUnsentCount = unsentCount > 0 ? unsentCount.ToString() : null;
        }

        /// <summary>
        /// Prompts when completed equals needed, which includes a job with 0 of 0; a confirmed
        /// answer completes the job captured before the prompt, even if another job is opened
        /// meanwhile.
        /// </summary>
        private void CheckIfJobIsComplete()
        {
            if (_dataManager.CurrentJob == null || _dataManager.CurrentJob.IsDefaultJob)
                return;

            var job = _dataManager.CurrentJob;
            long entitiesThatNeededWork, entitiesCompleted;
            job.GetWorkStatistics(out entitiesThatNeededWork, out entitiesCompleted);

            if (entitiesCompleted == entitiesThatNeededWork)
            {
                var message = TerraFlexStrings.FI_JobInspectedAskCompletion;
                AlertService.Confirm(TerraFlexStrings.CompleteTask, message, response =>
                    {
                        if (response)
                        {
                            _applicationController.CompleteJob(job);
                        }
                    });
            }
        }

        /// <summary>
        /// A confirmed sign-out follows the same steps as the incompatible-version path: disable
        /// loading the last user, show login, then log off.
        /// </summary>
        private void Logout()
        {
            AlertService.Confirm(TerraFlexStrings.FI_LogOut, TerraFlexStrings.DoYouWantToSignOut, confirmed =>
                {
                    if (confirmed)
                    {
                        //force re-login on next startup
                        _settingsManager.LoadLastUser = false;
                        ViewNavigator.ShowLogin();
                        _applicationController.LogOff();
                    }
                });
        }
    }
}
