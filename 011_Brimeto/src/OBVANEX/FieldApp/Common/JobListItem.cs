/*
 * Wraps one field job for display in the job list, turning its state into labels, a status
 * fraction and a percentage, with change notifications for the view. Work counters are copied from
 * the job at construction and again only when UpdateStatistics runs, so they can lag the job in
 * between. The pending-delete flag is set from outside and decides the description and whether the
 * download or the progress indicator applies.
 */
using System;
using GalaSoft.MvvmLight;
using Brimeto.MGISSDK.Data.Field;
using GalaSoft.MvvmLight.Command;
using Brimeto.OBVANEX.Resources;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	public class JobListItem : ObservableObject
	{
		private readonly Job _job;
		public Job Job
		{
			get { return _job; }
		}

		public Guid JobId
		{
			get
			{
				return _job.ID;
			}
		}
		public string JobName
		{
			get
			{
				// The default job shows the localized label instead of its stored name, and that
				// label is also what JobListComparer sorts on.
				if( !_job.IsDefaultJob )
					return _job.Name;

				return TerraFlexStrings.JustCollect;
			}
		}

		public string JobDescription
		{
			get
			{
				if (_job.IsDefaultJob)
				{
					return DefaultJobDescription;
				}
				else
				{
					if( _pendingDelete)
						return TerraFlexStrings.TaskNoLongerAssigned;

					return _job.Notes ;
				}
			}
		}

		public string DefaultJobDescription
		{
			get { return TerraFlexStrings.CollectFormsDirectlyDescription; }
		}

		public string JustCollectLabel
		{
			get { return TerraFlexStrings.JustCollect; }
		}

		private long _workNeededCompleting;
		public long WorkNeededCompleting
		{
			get { return _workNeededCompleting; }
		}

		private long _workComplete;
		public long WorkComplete
		{
			get { return _workComplete; }
		}

		public string JobStatus
		{
			get
			{
				if (_job.CompletionStatus == CompletionStatus.Download)
				{
					// While entities are still downloading nothing counts as done, so the status
					// reads zero over the number to fetch, e.g. "0 / 12".
					return "0 / " + _job.EntitiesToDownload;
				}
				else
				{
					return _workComplete + " / " + _workNeededCompleting;
				}
			}
		}

		public Int32 PercentDone
		{
			get
			{
				// A job with no work counts as finished rather than dividing by zero.
				if( _workNeededCompleting == 0 )
					return 100;

				// The float quotient is truncated, not rounded: 2 of 3 gives 66.67 and reports 66.
				return (Int32) (((float) _workComplete / _workNeededCompleting) * 100.0f);
			}
		}

		public Boolean JobCompleted
		{
			get
			{
				return _job.PendingReturn;
			}
		}

		public Boolean JobRequiresDownload
		{
			get
			{
				// False for a job awaiting deletion, so such a job is treated as neither
				// downloading nor, through ShowProgress, in progress.
				return this._job.CompletionStatus == CompletionStatus.Download && _pendingDelete == false;
			}
		}

		public Boolean IsDefaultJob
		{
			get
			{
				return _job.IsDefaultJob;
			}
		}

		private bool _isSelected;
		public bool JobIsSelected
		{
			get { return _isSelected; }
			set
			{
				_isSelected = value;
				this.RaisePropertyChanged("JobIsSelected");
			}
		}

		public Boolean ShowProgress
		{
			get
			{
				return _job.CompletionStatus != CompletionStatus.Download && _pendingDelete == false;
			}
		}

		private bool _pendingDelete = false;
		public Boolean PendingDelete
		{
			get
			{
				return _pendingDelete;
			}
			// Raises no change notification, so bindings on JobDescription, JobRequiresDownload
			// and ShowProgress only see a value set before the item is shown, as LoadJobList does.
			set
			{
				_pendingDelete = value;
			}
		}

		public void UpdateStatistics()
		{
			// The out arguments write straight into the backing fields; ShowProgress is not
			// announced because it does not depend on the counters.
			_job.GetWorkStatistics(out _workNeededCompleting, out _workComplete);
			this.RaisePropertyChanged("WorkNeededCompleting");
			this.RaisePropertyChanged("WorkComplete");
			this.RaisePropertyChanged("JobStatus");
			this.RaisePropertyChanged("PercentDone");
		}
	
		public JobListItem(Job job)
		{
			_job = job;
			// Reads the counters here so a freshly built item shows current progress without an
			// UpdateStatistics call.
			_job.GetWorkStatistics(out _workNeededCompleting, out _workComplete);
		}

		private RelayCommand _itemDetailSelectedCommand;
		public RelayCommand ItemDetailSelectedCommand
		{
			get
			{
				// Created on first use and cached, so bindings get the same command instance each
				// time.
				return _itemDetailSelectedCommand ?? (_itemDetailSelectedCommand = new RelayCommand(DoItemDetailSelected));
			}
		}

		private void DoItemDetailSelected()
		{
			ViewNavigator.ShowJobDetail(this.Job.ID);
		}

	}
}
