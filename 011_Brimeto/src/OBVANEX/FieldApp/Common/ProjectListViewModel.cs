/*
 * Builds the list for choosing a project: the data manager's current project comes first, followed
 * by every other project sorted by name. Initialize rebuilds the list each time it runs, and
 * NoFeatures is set when the list ends up empty. Selecting a row passes the project name to the
 * application controller, and the bound ItemSelected command also navigates back afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using Brimeto.MGISSDK.Data.Field;
using GalaSoft.MvvmLight.CollectionHelpers;
using Brimeto.OBVANEX.Resources;
using Brimeto.OBVANEX.FieldApp.Common.Adapters.Android;


namespace Brimeto.OBVANEX.FieldApp.Common
{
	public class ProjectListViewModel : ViewModelBaseEx
	{
		private readonly ApplicationController _applicationController = ApplicationController.Instance;
		private readonly DataManager _dataManager = ApplicationController.Instance.DataManager;
		/// <summary>
		/// Set directly by callers; its setter raises no change notification.
		/// </summary>
		private int _currentProjectIndex = -1;
		private readonly ObservableCollectionEx<ProjectListItem> _projectList = new ObservableCollectionEx<ProjectListItem>();
		private bool _noFeatures;
		private GalaSoft.MvvmLight.Command.RelayCommand<string> _itemSelected;
		
		public ProjectListViewModel() : base("ProjectListView") { }

		public override void Initialize(object data)
		{
			LoadProjectList();
		}

		public int CurrentProjectIndex
		{
			get { return _currentProjectIndex; }
			set { _currentProjectIndex = value; }
		}

		public bool NoFeatures
		{
			get { return _noFeatures; }
			set { Set(() => NoFeatures, ref _noFeatures, value); }
		}

		public ObservableCollectionEx<ProjectListItem> ProjectList
		{
			get { return _projectList; }
		}

		public string SelectedProjectName
		{
			get;
			private set;
		}

		public GalaSoft.MvvmLight.Command.RelayCommand<string> ItemSelected
		{
			get 
			{
				if (_itemSelected == null)
				{
					_itemSelected = new GalaSoft.MvvmLight.Command.RelayCommand<string>(this.SelectProjectAndClose);
				}
				return _itemSelected; 
			}
		}

		/// <summary>
		/// The index refers to _projectList as built by LoadProjectList, so index 0 is the current
		/// project whenever there is one.
		/// </summary>
		public void SelectProject(int index)
		{
			SelectProject(_projectList[index].Name);
		}

		public void SelectProject(string projectName)
		{
			_applicationController.SelectProject(projectName);
		}

		public void SelectProjectAndClose(string projectName)
		{
			SelectProject(projectName);

			ViewNavigator.GoBack();
		}

		private void LoadProjectList()
		{
			// Cleared first so that repeated Initialize calls do not add the projects a second
			// time.
			_projectList.Clear();

			// When Projects is null the list stays empty and SelectedProjectName keeps its earlier
			// value.
			if (_dataManager.Projects != null)
			{
				if (_dataManager.CurrentProject != null)
				{
					_projectList.Add(new ProjectListItem(_dataManager.CurrentProject));
					SelectedProjectName = _projectList[0].Name;
				}
				else
				{
					SelectedProjectName = string.Empty;
				}

				List<ProjectListItem> sortedProjects = new List<ProjectListItem>();

				foreach (Project p in _dataManager.Projects)
				{
					// Skips the entry equal to CurrentProject, which was already added at the top.
					if (_dataManager.CurrentProject != p)
					{
						sortedProjects.Add(new ProjectListItem(p));
					}
				}

				// Example: projects B, A, C are added as A, B, C after the current project at
				// index 0.
				sortedProjects = sortedProjects.OrderBy(o => o.Name).ToList();
				foreach (ProjectListItem p in sortedProjects)
				{
					_projectList.Add(p);
				}
			}

			NoFeatures = _projectList.Count == 0;
		}
	}
}
