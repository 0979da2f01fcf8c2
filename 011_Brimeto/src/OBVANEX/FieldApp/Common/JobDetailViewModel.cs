/*
 * Shows one job of the current project and lets the user open, close or complete it. Initialize
 * finds the job by the Guid it is given, reads the job's work statistics, and sets the bindable
 * properties, which raise change notifications through Set. The three commands are created on
 * first access and call OpenJob, CloseJob and CompleteJob. These check the download and
 * pending-delete state, act through the shared ApplicationController, and then navigate back.
 * Initialize has to run before any command or IsJobCurrent, because they all use the job it looked
 * up.
 */
using System;
using GalaSoft.MvvmLight.Command;
using Brimeto.MGISSDK.Data.Field;

namespace Brimeto.OBVANEX.FieldApp.Common
{
  public class JobDetailViewModel : ViewModelBaseEx
  {
    #region Private Fields

    private readonly ApplicationController _applicationController = ApplicationController.Instance;
    private readonly DataManager _dataManager = ApplicationController.Instance.DataManager;

    private string _jobName = string.Empty;
    private string _jobDescription = string.Empty;
    private string _jobStatus = string.Empty;
    private long _workNeededCompleting;
    private long _workComplete;
    private Job _job = null;
    private bool _jobCompleted;
    private bool _jobHasPendingDelete;
    private bool _jobRequiresDownload;
    private int _percentDone;

    private RelayCommand _openJobCommand;
    private RelayCommand _closeJobCommand;
    private RelayCommand _completeJobCommand;
    #endregion

    #region TranslatedStrings

    public string OpenTaskString
    {
      get { return OBVANEX.Resources.TerraFlexStrings.OpenTask; }
    }

    public string CloseTaskString
    {
      get { return OBVANEX.Resources.TerraFlexStrings.CloseTask; }
    }

    public string CompleteTaskString
    {
      get { return OBVANEX.Resources.TerraFlexStrings.CompleteTask; }
    }

    public string NotesColon
    {
      // The notes label is upper-cased using the current culture's casing rules.
      get { return OBVANEX.Resources.TerraFlexStrings.NotesColon.ToUpper(); }
    }

    public string Back
    {
      get { return OBVANEX.Resources.TerraFlexStrings.Back; }
    }
    #endregion

    #region Public Properties

    public string JobName
    {
      get { return _jobName; }
      set { Set(() => JobName, ref _jobName, value); }
    }

    public string JobDescription
    {
      // While the job is pending delete, the getter returns the no-longer-assigned message instead
      // of the notes, but the setter still stores the notes.
      get { return JobHasPendingDelete ? OBVANEX.Resources.TerraFlexStrings.TaskNoLongerAssigned : _jobDescription; }
      set { Set(() => JobDescription, ref _jobDescription, value); }
    }

    public string JobStatus
    {
      get { return _jobStatus; }
      set { Set(() => JobStatus, ref _jobStatus, value); }
    }

    public bool JobCompleted
    {
      get { return _jobCompleted; }
      set { Set(() => JobCompleted, ref _jobCompleted, value); }
    }

    public bool JobHasPendingDelete
    {
      get { return _jobHasPendingDelete; }
      set { Set(() => JobHasPendingDelete, ref _jobHasPendingDelete, value); }
    }

    public bool JobRequiresDownload
    {
      get { return _jobRequiresDownload; }
      set { Set(() => JobRequiresDownload, ref _jobRequiresDownload, value); }
    }

    public long WorkNeededCompleting
    {
      get { return _workNeededCompleting; }
      set
      {
        Set(() => WorkNeededCompleting, ref _workNeededCompleting, value);
      }
    }

    public long WorkComplete
    {
      get { return _workComplete; }
      set
      {
        Set(() => WorkComplete, ref _workComplete, value);
      }
    }

    /// <summary>
    /// The getter ignores any stored value and recomputes from the two work counts on every read.
    /// For example, 3 of 4 done gives 0.75 * 100 = 75, and 2 of 3 gives 66 because the result is
    /// truncated. Zero work needed counts as 100.
    /// </summary>
    public int PercentDone
    {
      get
      {
        if (_workNeededCompleting == 0)
        {
          _percentDone = 100;
        }
        else
        {
          _percentDone = (int) (((float) _workComplete / _workNeededCompleting) * 100);
        }
        return _percentDone;
      }
      set
      {
        Set(() => PercentDone, ref _percentDone, value);
      }
    }



    #endregion

    public JobDetailViewModel()
      : base ("JobDetailView")
    {
    }

    public override void Initialize(object data)
    {
      // data must be a boxed Guid for the unboxing cast to succeed.
      _job = _dataManager.CurrentProject.Jobs.Find(j => j.ID == (Guid) data);
      long workNeededCompleting;
      long workComplete;
      _job.GetWorkStatistics(out workNeededCompleting, out workComplete);

      WorkComplete = workComplete;
      WorkNeededCompleting = workNeededCompleting;
      // Whatever is stored here is replaced on the next read, since the PercentDone getter
      // recomputes it; the assignment mainly raises the change notification.
      PercentDone = (int)(((float)workComplete / workNeededCompleting)*100);
      JobName = _job.Name;
      JobDescription = _job.Notes;
      JobStatus = OBVANEX.Resources.TerraFlexStrings.OfTotalFormUpdatedFormat(workNeededCompleting, workComplete);
      // A job that is pending return is shown as completed.
      JobCompleted = _job.PendingReturn;
      JobHasPendingDelete = _applicationController.SyncManager.JobHasPendingDelete(_job);
      // The Downloading state blocks both opening and completing the job until it changes.
      JobRequiresDownload = (_job.CompletionStatus == CompletionStatus.Downloading);
    }

    public bool IsJobCurrent
    {
      // Returns false when no job is open at all.
      get { return _dataManager.CurrentJob != null && _job.ID == _dataManager.CurrentJob.ID;}
    }

    public void OpenJob()
    {
      // A downloading or pending-delete job only shows an alert and stays unopened, with no
      // navigation.
      if (JobRequiresDownload)
      {
        AlertService.Show(JobName, OBVANEX.Resources.TerraFlexStrings.WaitForTasksDownloading);
        return;
      }

      if (JobHasPendingDelete)
      {
        AlertService.Show(_job.Name, OBVANEX.Resources.TerraFlexStrings.TaskNoLongerAssigned);
        return;
      }

      _applicationController.OpenJob(_job);
      ViewNavigator.GoBack();
    }

    public RelayCommand OpenJobCommand
    {
      get { return _openJobCommand ?? (_openJobCommand = new RelayCommand(() => OpenJob())); }
    }

    public void CloseJob()
    {
      // The controller closes the job only when it is the open one, and then opens the default
      // job; navigation back happens in every case.
      if (_dataManager.CurrentJob != null && _dataManager.CurrentJob.ID == _job.ID)
      {
        _applicationController.CloseCurrentJobAndOpenDefaultJob();
      }
      ViewNavigator.GoBack();
    }

    public RelayCommand CloseJobCommand
    {
      get { return _closeJobCommand ?? (_closeJobCommand = new RelayCommand(() => CloseJob())); }
    }

    public void CompleteJob()
    {
      // Checks run in order: trial mode, then download in progress, then pending delete. A
      // pending-delete job is closed instead of completed.
      if (_applicationController.TrialModeEnabled)
      {
        AlertService.Show(OBVANEX.Resources.TerraFlexStrings.TrialMode, OBVANEX.Resources.TerraFlexStrings.TasksUncompletableInTrial);
        return;
      }

      if (JobRequiresDownload)
      {
        AlertService.Show(JobName, OBVANEX.Resources.TerraFlexStrings.WaitForTasksDownloading);
        return;
      }

      if (JobHasPendingDelete)
      {
        CloseJob();
        return;
      }

      var message = OBVANEX.Resources.TerraFlexStrings.WarningCompleteTask;
      // When not all work is done, a count such as 3 of 4 is put in front of the warning, on its
      // own line.
      if (_workComplete != _workNeededCompleting)
      {
        message = OBVANEX.Resources.TerraFlexStrings.UpdateFormsOfTotalFormat(_workComplete, _workNeededCompleting) + " " +
                  Environment.NewLine + message;
      }
      // The job is completed, and the view goes back, only when the user accepts the confirmation;
      // declining leaves everything unchanged.
      AlertService.Confirm(OBVANEX.Resources.TerraFlexStrings.CompleteTask, message, response =>
      {
        if (response)
        {
           _applicationController.CompleteJob(_job);
           ViewNavigator.GoBack();
        }
      });
    }

    public RelayCommand CompleteJobCommand
    {
      get { return _completeJobCommand ?? (_completeJobCommand = new RelayCommand(() => CompleteJob())); }
    }
  }
}
