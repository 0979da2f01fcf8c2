using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Brimeto.MGISSDK.Data.Common;
using Brimeto.MGISSDK.Data.Field;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.DataExchange;
using Brimeto.OBVANEX.Resources;
using FenraLor.API.ResponseDTOs;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	/// <summary>
	/// Keeps the device's projects, forms, jobs and features in step with the server through
	/// DataExchange. A pass runs on the sync thread: it sends the completed jobs and the features
	/// not yet sent, then receives the assignments, the assigned field system configurations, the
	/// assigned projects (forms and jobs) and their features, and the projects' map caches
	/// (InSphereApi), which MapCacheDownloader then fetches. A project or job the server no longer
	/// assigns is removed, or kept as a pending delete while it holds features not yet sent.
	/// </summary>
	public class SyncManager : IDisposable
	{
		private readonly ApplicationController _applicationController;
		private readonly DataExchange.DataExchange _dataExchange;
		private readonly AutoResetEvent _wakeEvent = new AutoResetEvent(false);
		private readonly object _lock = new object();
		private readonly Dictionary<Guid, DateTime> _projectTimeStamps = new Dictionary<Guid, DateTime>();
		private readonly Dictionary<Guid, DateTime> _configurationTimeStamps = new Dictionary<Guid, DateTime>();
		private readonly HashSet<Guid> _pendingDeleteProjects = new HashSet<Guid>();
		private readonly HashSet<Guid> _pendingDeleteJobs = new HashSet<Guid>();
		private Thread _syncThread;
		private bool _syncRequested;
		private bool _manualSyncRequested;
		private bool _exiting;
		private SystemSettings _systemSettings;
		private Timer _completeShownTimer;
		private const int CompleteShownMs = 3000;
		private int _unsentEntityCount;

		public SyncManager(ApplicationController applicationController, DataExchange.DataExchange dataExchange)
		{
			_applicationController = applicationController;
			_dataExchange = dataExchange;
			Suspended = true;
			SyncStatus = new SyncStatus();
		}

		public event EventHandler ManualSyncStarted;

		public event SyncStatusChangedEventHandler SyncStatusChanged;

		public event SyncCompletedEventHandler SyncCompleted;

		public event SyncCountsChangedEventHandler SyncCountsChanged;

		public event ImageDownloadCompletedEventHandler ImageDownloadCompleted;

		public SyncStatus SyncStatus { get; private set; }

		/// <summary>
		/// The current job's entities as they are when read (opening a job, removing forms or a
		/// project changes them between passes); the unsent entities as the last pass found them.
		/// </summary>
		public SyncCounts SyncCounts
		{
			get
			{
				Job currentJob = _applicationController.DataManager.CurrentJob;
				return new SyncCounts(currentJob == null ? 0 : currentJob.GetEntityCount(), _unsentEntityCount);
			}
		}

		/// <summary>
		/// While suspended, requested passes wait until Resume.
		/// </summary>
		public bool Suspended { get; private set; }

		/// <summary>
		/// True until a pass has received the projects for the first time in this session.
		/// </summary>
		public bool InitialProjectDownload { get; private set; }

		public bool CanDownloadImages
		{
			get { return _applicationController.ConnectionMonitor.ConnectionStatus == ConnectionStatus.ConnectedAuthorized; }
		}

		/// <summary>
		/// The last system settings received.
		/// </summary>
		public SystemSettings SystemSettings
		{
			get { return _systemSettings; }
		}

		public void StartSync()
		{
			StartSync(false);
		}

		/// <summary>
		/// Asks for a pass; a manual one (the user's) is announced with ManualSyncStarted.
		/// </summary>
		public void StartSync(bool manualSync)
		{
			lock (_lock)
			{
				_syncRequested = true;
				_manualSyncRequested |= manualSync;
			}
			_applicationController.InitialSync = true;
			if (manualSync && ManualSyncStarted != null)
				ManualSyncStarted(this, EventArgs.Empty);
			_wakeEvent.Set();
		}

		public void Suspend()
		{
			Suspended = true;
		}

		public void Resume()
		{
			Suspended = false;
			if (_syncThread == null)
			{
				_syncThread = new Thread(SyncThreadStart) { IsBackground = true, Name = "Sync" };
				_syncThread.Start();
			}
			_wakeEvent.Set();
		}

		/// <summary>
		/// Forgets the session's state, for the next user.
		/// </summary>
		public void Reset()
		{
			Suspended = true;
			lock (_lock)
			{
				_syncRequested = false;
				_manualSyncRequested = false;
				_projectTimeStamps.Clear();
				_configurationTimeStamps.Clear();
				_pendingDeleteProjects.Clear();
				_pendingDeleteJobs.Clear();
			}
			InitialProjectDownload = true;
			SetSyncStatus(new SyncStatus());
		}

		/// <summary>
		/// The next pass receives the project anew.
		/// </summary>
		public void ForgetProject(Guid projectId)
		{
			lock (_lock)
			{
				_projectTimeStamps.Remove(projectId);
				_pendingDeleteProjects.Remove(projectId);
			}
		}

		public bool ProjectHasPendingDelete(Project project)
		{
			lock (_lock)
				return project != null && _pendingDeleteProjects.Contains(project.ID);
		}

		public bool JobHasPendingDelete(Job job)
		{
			lock (_lock)
				return job != null && (_pendingDeleteJobs.Contains(job.ID) || (job.Project != null && _pendingDeleteProjects.Contains(job.Project.ID)));
		}

		/// <summary>
		/// Fetches the files on a thread of their own; each raises ImageDownloadCompleted.
		/// </summary>
		public void DownloadImagesAsync(List<FileDownloadInfo> files)
		{
			var thread = new Thread(() =>
			{
				var webClient = new DataExchange.WebClient();
				foreach (FileDownloadInfo file in files)
				{
					FileDownloadInfo current = file;
					System.ComponentModel.AsyncCompletedEventHandler completed = (sender, e) => current.Success = e.Error == null && !e.Cancelled;
					webClient.DownloadFileCompleted += completed;
					webClient.DownloadFile(new Uri(current.UriString), current.FileName);
					webClient.DownloadFileCompleted -= completed;
					if (ImageDownloadCompleted != null)
						ImageDownloadCompleted(current);
				}
			}) { IsBackground = true };
			thread.Start();
		}

		public void Dispose()
		{
			_exiting = true;
			_wakeEvent.Set();
		}

		private void SyncThreadStart()
		{
			while (!_exiting)
			{
				_wakeEvent.WaitOne();
				bool run;
				bool manual;
				lock (_lock)
				{
					run = _syncRequested && !Suspended && !_exiting;
					manual = _manualSyncRequested;
					if (run)
					{
						_syncRequested = false;
						_manualSyncRequested = false;
					}
				}
				if (run)
					RunSync(manual);
			}
		}

		private void RunSync(bool manualSync)
		{
			var state = new SyncState(manualSync);
			SetSyncStatus(new SyncStatus(SyncStatusValue.Active, TerraFlexStrings.SyncingEllipsis, string.Empty, manualSync));

			ConnectionMonitor connectionMonitor = _applicationController.ConnectionMonitor;
			connectionMonitor.RefreshAndWait();
			state.ErrorInfo.ConnectionStatus = connectionMonitor.ConnectionStatus;
			if (!state.ErrorInfo.ConnectionErrorOccurred)
			{
				try
				{
					SendChanges(state);
					ReceiveChanges(state);
				}
				catch (WebException ex)
				{
					Log.Instance.Error("Sync failed", ex);
					state.ErrorInfo.LastWebException = ex;
					if (ex.Response == null)
					{
						// The server could not be reached: the connection is lost until the
						// monitor finds it again.
						connectionMonitor.SetConnectionStatus(ConnectionStatus.NotConnected);
						state.ErrorInfo.ConnectionStatus = ConnectionStatus.NotConnected;
					}
				}
				catch (Exception ex)
				{
					Log.Instance.Error("Sync failed", ex);
					state.ErrorInfo.LastWebException = new WebException(ex.Message, ex);
				}
			}

			UpdateSyncCounts();
			state.ErrorInfo.UnsentEntityCount = SyncCounts.UnsentEntityCount;

			SyncStatus status;
			if (state.ErrorInfo.ConnectionErrorOccurred)
				status = new SyncStatus(SyncStatusValue.ConnectionError, state.ErrorInfo.GetShortErrorMessage(), state.ErrorInfo.GetDetailedErrorMessage(), manualSync);
			else if (state.ErrorInfo.ErrorOccurred)
				status = new SyncStatus(SyncStatusValue.NonConnectionError, state.ErrorInfo.GetShortErrorMessage(), state.ErrorInfo.GetDetailedErrorMessage(), manualSync);
			else
				status = new SyncStatus(SyncStatusValue.Complete, TerraFlexStrings.SyncComplete, state.ErrorInfo.GetDetailedErrorMessage(), manualSync);
			SetSyncStatus(status);
			if (status.Status == SyncStatusValue.Complete)
			{
				// Complete shows for a moment, then the status is Idle again.
				_completeShownTimer = new Timer(_ =>
				{
					if (SyncStatus == status)
						SetSyncStatus(new SyncStatus());
				}, null, CompleteShownMs, Timeout.Infinite);
			}

			if (SyncCompleted != null)
				SyncCompleted(new SyncResult(state));
		}

		/// <summary>
		/// Sends the features not yet sent with their photos and signatures, then hands back the jobs
		/// completed on the device.
		/// </summary>
		private void SendChanges(SyncState state)
		{
			foreach (Project project in _applicationController.DataManager.Projects.ToList())
			{
				foreach (Job job in project.Jobs.ToList())
				{
					foreach (Entity entity in job.Entities.Where(e => !e.Synchronized).ToList())
					{
						_dataExchange.SendEntity(project.ID, entity.ID, ToDocument(entity));
						if (SendImages(project.ID, entity, state.ErrorInfo))
							job.StoreSynchronizedEntity(entity);
					}
					if (job.PendingReturn)
					{
						_dataExchange.CompleteJob(project.ID, job.ID);
						project.Jobs.Remove(job);
						_applicationController.DataManager.StoreProject(project);
						if (_applicationController.DataManager.CurrentJob == null && _applicationController.DataManager.CurrentProject == project)
							_applicationController.CloseCurrentJobAndOpenDefaultJob();
						_applicationController.RaiseJobsChanged(false);
					}
				}
			}
		}

		/// <summary>
		/// Sends the entity's photos and signatures that are binary objects of the device; one whose
		/// file is gone counts as missing (a server image's address is not sent again). False when
		/// the server refused one, so the entity is sent again by the next pass.
		/// </summary>
		private bool SendImages(Guid projectId, Entity entity, SyncErrorInfo errorInfo)
		{
			bool stored = true;
			foreach (AttributeDefinition attribute in entity.Definition.Attributes.Where(a => a.EditType == AttributeType.Blob || a.EditType == AttributeType.Signature))
			{
				object value = entity.AttributeSet.GetAttribute(attribute.Name).GetSafeValue();
				foreach (object item in value as System.Collections.IList ?? new[] { value })
				{
					string fileName = _applicationController.DataManager.BinaryObjectHandler.GetFileName(item);
					if (fileName == null || !File.Exists(fileName))
					{
						if (item != null && !Uri.IsWellFormedUriString(item.ToString(), UriKind.Absolute))
							errorInfo.MissingImageCount++;
						continue;
					}
					try
					{
						_dataExchange.SendImage(projectId, entity.ID, item.ToString(), fileName);
					}
					catch (WebException ex) when (ex.Response != null)
					{
						errorInfo.ImageStoreError = true;
						stored = false;
					}
				}
			}
			return stored;
		}

		private void ReceiveChanges(SyncState state)
		{
			DataManager dataManager = _applicationController.DataManager;

			SystemSettings systemSettings = _dataExchange.GetSystemSettings();
			state.SystemSettingsUpdated = _systemSettings == null || systemSettings.SoftwareUpdateLevel != _systemSettings.SoftwareUpdateLevel
				|| systemSettings.SoftwareUpdateUrl != _systemSettings.SoftwareUpdateUrl;
			_systemSettings = systemSettings;

			Assignments assignments = _dataExchange.GetAssignments();
			var assignedProjects = (assignments.AssignedProjectIDs ?? new List<AssignedProjectID>()).ToDictionary(p => p.ID, p => p.TimeStamp);
			var assignedJobs = new HashSet<Guid>((assignments.AssignedJobIDs ?? new List<AssignedJobID>()).Select(j => j.ID));
			ReceiveFieldSystemConfigurations(assignments.AssignedFieldSystemConfigurationIDs ?? new List<AssignedFieldSystemConfigurationID>());
			state.InitialProjectDownload = InitialProjectDownload;

			bool projectsAdded = false;
			bool projectsChanged = false;
			bool jobsChanged = false;
			Guid? currentProjectId = dataManager.CurrentProject == null ? (Guid?)null : dataManager.CurrentProject.ID;

			// Projects no longer assigned
			foreach (Project project in dataManager.Projects.Where(p => !assignedProjects.ContainsKey(p.ID)).ToList())
			{
				if (CountUnsent(project.Jobs) > 0)
				{
					lock (_lock)
						_pendingDeleteProjects.Add(project.ID);
					continue;
				}
				dataManager.RemoveProject(project);
				_projectTimeStamps.Remove(project.ID);
				projectsChanged = true;
				if (project.ID == currentProjectId)
					_applicationController.RaiseProjectClosed(project);
			}

			foreach (KeyValuePair<Guid, DateTime> assigned in assignedProjects)
			{
				lock (_lock)
					_pendingDeleteProjects.Remove(assigned.Key);

				Project local = dataManager.Projects.Find(p => p.ID == assigned.Key);
				DateTime timeStamp;
				if (local != null && _projectTimeStamps.TryGetValue(assigned.Key, out timeStamp) && timeStamp == assigned.Value)
					continue;

				Project received = FromDocument(_dataExchange.GetProject(assigned.Key), Project.Load);
				foreach (Job job in received.Jobs.Where(j => !j.IsDefaultJob && !assignedJobs.Contains(j.ID)).ToList())
					received.Jobs.Remove(job);
				foreach (Job job in received.Jobs)
					job.CompletionStatus = CompletionStatus.Download;
				if (local != null)
				{
					// Jobs the server no longer assigns stay while they hold features not sent.
					foreach (Job job in local.Jobs.Where(j => !received.Jobs.Exists(r => r.ID == j.ID)).ToList())
					{
						if (CountUnsent(new[] { job }) > 0)
						{
							received.Jobs.Add(job);
							lock (_lock)
								_pendingDeleteJobs.Add(job.ID);
						}
					}
					jobsChanged |= received.Jobs.Count != local.Jobs.Count;
					// The server's project lists no map caches: the device's stay, with their files.
					received.MapCaches = local.MapCaches;
				}
				else
				{
					projectsAdded = true;
				}

				dataManager.StoreProject(received);
				_projectTimeStamps[assigned.Key] = assigned.Value;
				projectsChanged = true;
				if (received.ID == currentProjectId)
					state.CurrentProjectUpdated = true;
				ReceiveEntities(received);
			}

			foreach (Project project in dataManager.Projects.Where(p => assignedProjects.ContainsKey(p.ID)).ToList())
				state.MapCachesUpdated |= ReceiveMapCaches(project);
			if (state.MapCachesUpdated || MapCache.GetMapCaches(dataManager).Any(m => !m.Downloaded))
				_applicationController.MapCacheDownloader.AssignmentsChanged(state.ManualSync);

			InitialProjectDownload = false;
			if (projectsChanged)
				_applicationController.RaiseProjectsChanged(projectsAdded);
			if (jobsChanged)
				_applicationController.RaiseJobsChanged(true);
		}

		/// <summary>
		/// Receives the assigned field system configurations that are new or changed on the server;
		/// one received again keeps the NTRIP sign-in entered on the device.
		/// </summary>
		private void ReceiveFieldSystemConfigurations(List<AssignedFieldSystemConfigurationID> assigned)
		{
			DataManager dataManager = _applicationController.DataManager;
			foreach (AssignedFieldSystemConfigurationID configurationId in assigned)
			{
				FieldSystemConfiguration local = FieldSystemConfiguration.GetFieldConfigurationByID(dataManager, configurationId.ID);
				DateTime timeStamp;
				if (local != null && _configurationTimeStamps.TryGetValue(configurationId.ID, out timeStamp) && timeStamp == configurationId.TimeStamp)
					continue;
				FieldSystemConfiguration received = FromDocument(_dataExchange.GetFieldSystemConfiguration(configurationId.ID), FieldSystemConfiguration.Load);
				if (local != null)
				{
					ExternalInternetConfiguration internet = received.Settings.RealtimeConfiguration.ExternalInternetConfiguration;
					internet.UserID = local.Settings.RealtimeConfiguration.ExternalInternetConfiguration.UserID;
					internet.Password = local.Settings.RealtimeConfiguration.ExternalInternetConfiguration.Password;
				}
				dataManager.StoreFieldSystemConfiguration(received);
				_configurationTimeStamps[configurationId.ID] = configurationId.TimeStamp;
			}
		}

		/// <summary>
		/// Receives the features the server holds for the project's jobs that the device lacks.
		/// </summary>
		private void ReceiveEntities(Project project)
		{
			var known = new HashSet<Guid>(project.Jobs.SelectMany(j => j.Entities).Select(e => e.ID));
			List<Guid> ids = _dataExchange.GetEntityIds(project.ID);
			foreach (Job job in project.Jobs.Where(j => j.CompletionStatus == CompletionStatus.Download))
				job.CompletionStatus = CompletionStatus.Downloading;

			foreach (Guid id in ids.Where(i => !known.Contains(i)))
			{
				Entity entity = FromDocument(_dataExchange.GetEntity(project.ID, id), Entity.Load);
				Job job = project.Jobs.Find(j => j.ID == entity.JobID);
				if (job == null)
					continue;
				job.StoreSynchronizedEntity(entity);
			}

			foreach (Job job in project.Jobs.Where(j => j.CompletionStatus == CompletionStatus.Downloading))
			{
				job.CompletionStatus = CompletionStatus.Downloaded;
				_applicationController.RaiseJobEntitiesDownloaded(job.ID);
			}
		}

		/// <summary>
		/// Takes the project's map caches from the REST API; a cache already on the device keeps its
		/// file while its content (MD5) is the same. True when the list changed.
		/// </summary>
		private bool ReceiveMapCaches(Project project)
		{
			SettingsManager settings = SettingsManager.Instance;
			var api = new InSphereApi(settings.ServerPath) { Scheme = settings.ServerScheme, Port = settings.ServerPort };
			GeoMapCaches geoMapCaches = api.GetMapCachesForProject(project.ID.ToString());
			if (geoMapCaches == null)
				throw api.LastError as WebException ?? new WebException(api.LastError.Message, api.LastError);

			string baseUri = api.Scheme + "://" + api.Server + ":" + api.Port;
			List<MapCache> received = (geoMapCaches.Items ?? Enumerable.Empty<GeoMapCache>()).Select(m => GeoConvert.ToModel(m, baseUri)).ToList();
			bool changed = received.Count != project.MapCaches.Count;
			foreach (MapCache mapCache in received)
			{
				MapCache kept = project.MapCaches.Find(m => m.GlobalId == mapCache.GlobalId && m.MD5 == mapCache.MD5);
				changed |= kept == null;
				mapCache.LocalFileName = kept != null ? kept.LocalFileName : Path.Combine(_applicationController.MapCacheFolder, mapCache.FileName);
				mapCache.Downloaded = kept != null && kept.Downloaded;
			}
			if (changed)
			{
				project.MapCaches = received;
				_applicationController.DataManager.StoreProject(project);
			}
			return changed;
		}

		private void UpdateSyncCounts()
		{
			_unsentEntityCount = _applicationController.DataManager.Projects.Sum(p => CountUnsent(p.Jobs));
			if (SyncCountsChanged != null)
				SyncCountsChanged();
		}

		private static int CountUnsent(IEnumerable<Job> jobs)
		{
			return jobs.Sum(j => j.Entities.Count(e => !e.Synchronized));
		}

		private void SetSyncStatus(SyncStatus syncStatus)
		{
			SyncStatus = syncStatus;
			if (SyncStatusChanged != null)
				SyncStatusChanged(syncStatus);
		}

		private static string ToDocument(Entity entity)
		{
			using (var stream = new MemoryStream())
			{
				Entity.Save(entity, stream);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		private static T FromDocument<T>(string document, Func<Stream, T> load)
		{
			using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(document)))
				return load(stream);
		}
	}
}
