/*
 * Keeps the bindable list of the current project's jobs, leaving out the default job, and tracks
 * which entry matches the open job. The list is rebuilt from the data manager on initialization,
 * when a project opens and when jobs change, while single items are refreshed when entities are
 * added or changed or a job's entities finish downloading. Handlers are attached to the
 * application controller singleton in Initialize and must be detached in Cleanup, or the singleton
 * keeps calling into and holding this view model. Selecting an item opens its job unless it is
 * still downloading or awaiting deletion.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Collections.Generic;
using System.Linq;
using Brimeto.MGISSDK.Data.Field;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.Resources;
using Brimeto.OBVANEX.FieldApp.Common.Utilities;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	public class JobListViewModel : ViewModelBaseEx
	{
		private readonly ApplicationController _applicationController = ApplicationController.Instance;
			
		private readonly DataManager _dataManager = ApplicationController.Instance.DataManager;

		/// <summary>
		/// Position of the open job's item within JobList, or -1 when no listed job is open; kept
		/// in step with _currentJobListItem.
		/// </summary>
		private int _currentJobListItemIndex = -1;
		public int CurrentJobListItemIndex
		{
			get { return _currentJobListItemIndex; }
			set { _currentJobListItemIndex = value; }
		}

		private JobListItem _currentJobListItem = null;
		public JobListItem CurrentJobListItem
		{
			get { return _currentJobListItem; }
			set { _currentJobListItem = value; }
		}

		private bool _noJobs;
		public bool NoJobs
		{
			get { return _noJobs; }
			set { Set(() => NoJobs, ref _noJobs, value); }
		}

		private readonly ObservableCollectionEx<JobListItem> _jobList = new ObservableCollectionEx<JobListItem>();
		public ObservableCollectionEx<JobListItem> JobList
		{
			get { return _jobList; }
		}

		private RelayCommand<JobListItem> _itemSelectedCommand;
		public RelayCommand<JobListItem> ItemSelectedCommand
		{
			get
			{
				return _itemSelectedCommand ?? (_itemSelectedCommand = new RelayCommand<JobListItem>(DoItemSelected));
			}
		}

		public string NoTasksAssigned
		{
			get { return TerraFlexStrings.NoTasksAssigned; }
		}

		/// <summary>
		/// Checks run in order: a job still downloading is refused first, then one the sync manager
		/// reports as pending deletion, asked live rather than read from the item's cached flag.
		/// Only then is the job opened and the view popped.
		/// </summary>
		private void DoItemSelected(JobListItem jobListItem)
		{
			if (jobListItem.JobRequiresDownload )
			{
				AlertService.Show(jobListItem.JobName, TerraFlexStrings.WaitForTasksDownloading);
				return;
			}

			if( _applicationController.SyncManager.JobHasPendingDelete( jobListItem.Job ) )
			{
				AlertService.Show(jobListItem.JobName, TerraFlexStrings.TaskNoLongerAssigned );
				return;
			}

			_applicationController.OpenJob(jobListItem.Job);
			ViewNavigator.GoBack();
		}

		public void ShowJobDetail(JobListItem jobListItem)
		{
			ViewNavigator.ShowJobDetail(jobListItem.Job.ID);
		}

		public JobListViewModel() : base("JobListView")
		{
		}

		/// <summary>
		/// The list is loaded before the handlers are attached; calling Initialize again without
		/// Cleanup would attach every handler a second time.
		/// </summary>
		public override void Initialize(object data)
		{
			LoadJobList();
			ApplicationController.Instance.ProjectOpened += _applicationController_ProjectOpened;
			ApplicationController.Instance.ProjectClosed += _applicationController_ProjectClosed;
			ApplicationController.Instance.JobOpened += applicationController_JobOpened;
			ApplicationController.Instance.JobClosed += applicationController_JobClosed;
			ApplicationController.Instance.JobsChanged += applicationController_JobsChanged;
			ApplicationController.Instance.EntityAdded += applicationController_EntityAdded;
			ApplicationController.Instance.EntityChanged += applicationController_EntityChanged;
			ApplicationController.Instance.JobEntitiesDownloaded += applicationController_JobEntitiesDownloaded;
		}

		public override void Cleanup()
		{
			ApplicationController.Instance.ProjectOpened -= _applicationController_ProjectOpened;
			ApplicationController.Instance.ProjectClosed -= _applicationController_ProjectClosed;
			ApplicationController.Instance.JobOpened -= applicationController_JobOpened;
			ApplicationController.Instance.JobClosed -= applicationController_JobClosed;
			ApplicationController.Instance.JobsChanged -= applicationController_JobsChanged;
			ApplicationController.Instance.EntityAdded -= applicationController_EntityAdded;
			ApplicationController.Instance.EntityChanged -= applicationController_EntityChanged;
			ApplicationController.Instance.JobEntitiesDownloaded -= applicationController_JobEntitiesDownloaded;
			base.Cleanup();
		}

		void LoadJobList()
		{
			// The selection is reset before the list is rebuilt, so the index never points past
			// its end.
			_jobList.Clear();
			_currentJobListItemIndex = -1;
			_currentJobListItem = null;

			NoJobs = true;

			if (_dataManager.CurrentProject != null)
			{
				NoJobs = (_dataManager.CurrentProject.Jobs.Count < 2);

				JobListItem item;
				foreach (Job job in _dataManager.CurrentProject.Jobs)
				{
					item = new JobListItem(job);

					// The default job is never listed, so a project holding the default job plus
					// two others yields two entries, and one holding only the default job yields
					// none.
					if (job.IsDefaultJob == false)
					{
						// PendingDelete is set before Add because the item raises no notification
						// when that flag changes.
						item.PendingDelete = _applicationController.SyncManager.JobHasPendingDelete(job);
						_jobList.Add(item);
					}
				}

				Job currentJob = _dataManager.CurrentJob;
				if (currentJob != null)
				{
					// The index counts positions in the filtered list, so when the open job is the
					// default job nothing matches and the selection stays at -1.
					int i = 0;
					foreach (JobListItem listItem in _jobList)
					{
						if (listItem.Job.ID == currentJob.ID)
						{
							listItem.JobIsSelected = true;
							_currentJobListItemIndex = i;
							_currentJobListItem = listItem;

							break;
						}

						i++;
					}
				}
			}

			// The final value comes from what was actually listed, which also covers the case with
			// no current project.
			NoJobs = _jobList.Count < 1;
		}

		void _applicationController_ProjectOpened(object sender, ObjectEventArgs e)
		{
			LoadJobList();
		}

		void _applicationController_ProjectClosed(object sender, System.EventArgs e)
		{
			// When the project is closed we need to clear the job list
			_jobList.Clear();

			NoJobs = true;
		}

		void applicationController_JobOpened(object sender, ObjectEventArgs e)
		{
			// Find the JobListItem with this job as it's job
			JobListItem jobListItem = _jobList.SingleOrDefault(i => i.Job.ID == ((Job) e.Object).ID);
			// SingleOrDefault requires job IDs to be unique in the list and throws on a duplicate;
			// an unlisted job such as the default job leaves the selection as it was.
			if (jobListItem != null)
			{
				CurrentJobListItemIndex = _jobList.IndexOf(jobListItem);
				CurrentJobListItem = jobListItem;
				jobListItem.JobIsSelected = true;
			}
		}

		void applicationController_JobClosed(object sender, System.EventArgs e)
		{
			if (_currentJobListItem != null)
			{
				_currentJobListItem.JobIsSelected = false;
			}
			CurrentJobListItemIndex = -1;
			_currentJobListItem = null;
		}

		void applicationController_EntityAdded(Entity entity)
		{
			// Find the JobListItem with this entity's job as it's job
			JobListItem jobListItem = _jobList.SingleOrDefault(i => i.Job.ID == entity.JobID);
			// Entities of an unlisted job, such as the default job, are ignored.
			if (jobListItem != null)
			{
				jobListItem.UpdateStatistics();
			}
		}

		void applicationController_EntityChanged(Entity entity)
		{
			// Find the JobListItem with this entity's job as it's job
			JobListItem jobListItem = _jobList.SingleOrDefault(i => i.Job.ID == entity.JobID);
			if (jobListItem != null)
			{
				// Recomputes the counters from the job so JobStatus and PercentDone reflect the
				// edited entity.
				jobListItem.UpdateStatistics();
			}
		}

		void applicationController_JobsChanged(bool jobsAdded)
		{
			// The list is rebuilt before jobsChangedEvent fires, so listeners see the new
			// contents.
			LoadJobList();
			if( jobsChangedEvent != null )
			{
				jobsChangedEvent(this, new System.EventArgs() );
			}
		}

		private void applicationController_JobEntitiesDownloaded(System.Guid jobID)
		{
			JobListItem jobListItem = _jobList.SingleOrDefault(i => i.Job.ID == jobID);
			if (jobListItem != null)
			{
				// The entry is swapped for a new instance whose constructor re-reads the work
				// statistics; that instance starts with PendingDelete false and not selected.
				_jobList[_jobList.IndexOf(jobListItem)] = new JobListItem(jobListItem.Job);
			}
		}

		public void CloseCurrentJob()
		{
			if (_dataManager.CurrentJob != null)
			{
				// The item is deselected and the selection cleared before the controller closes
				// the job and opens the default job.
				_currentJobListItem.JobIsSelected = false;
				ClearSelection();
				_applicationController.CloseCurrentJobAndOpenDefaultJob();
			}
		}

		public void CompleteCurrentJob()
		{
			if (_dataManager.CurrentJob != null)
			{
				_currentJobListItem.JobIsSelected = false;
				// The item is removed and the selection cleared before CompleteJob receives the
				// data manager's current job.
				JobList.Remove(_currentJobListItem);
				ClearSelection();
				_applicationController.CompleteJob(_dataManager.CurrentJob);

				// NoJobs only turns true here; removing an item never sets it back to false.
				if( _jobList.Count == 0 )
					NoJobs = true;
			}
		}

		private void ClearSelection()
		{
			_currentJobListItemIndex = -1;
			_currentJobListItem = null;
		}

		/// <summary>
		/// Raised after each rebuild that the controller's JobsChanged triggers, with empty event
		/// arguments.
		/// </summary>
		public event System.EventHandler jobsChangedEvent;
	}
}
