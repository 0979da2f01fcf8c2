/*
 * Wraps a Project for a list row: it passes through the project's ID, name and description and
 * loads its image and blur image through ImageHelper on first read. Image retries the load on each
 * read while no data has been found and refreshes NoImage every time, whereas BlurImage checks for
 * its file only once. The counts are computed from the project's jobs each time they are read.
 */
using System;
using GalaSoft.MvvmLight;
using Brimeto.MGISSDK.Data.Field;
using Brimeto.OBVANEX.Resources;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	public class ProjectListItem : ObservableObject
	{
		private readonly Project _project;
		private byte[] _projectImage;
		private bool _noImage;
		private bool _blurImageChecked;
		private byte[] _blurImage;

		public Project Project
		{
			get { return _project; }
		}

		public Guid ID
		{
			get { return _project.ID; }
		}

		public bool NoImage
		{
			get { return _noImage; }
		}

		public byte[] Image
		{
			get
			{
				if (_projectImage == null)
				{
					_projectImage = ImageHelper.GetProjectImageData(_project.ID);
				}

				// NoImage is current only after Image has been read; before that first read it is
				// false.
				_noImage = _projectImage == null;

				return _projectImage;
			}
			set
			{
				_projectImage = value;
			}
		}

		/// <summary>
		/// _blurImageChecked makes the file check run once, so a missing blur image is not looked up again
		/// on every read.
		/// </summary>
		public byte[] BlurImage
		{
			get
			{
				if (!_blurImageChecked)
				{
					if (ImageHelper.ProjectBlurImageFileExists(ID))
					{
						_blurImage = ImageHelper.GetProjectBlurImageData(ID);
					}
					_blurImageChecked = true;
				}
				return _blurImage;
			}
			set
			{
				_blurImage = value;
			}
		}

		public string Name
		{
			get { return _project.Name; }
		}

		public string Description
		{
			get { return _project.Description; }
		}

		public string JobsCount
		{
			get
			{
				_jobsCount = this._project.Jobs.Count;
				// When jobs exist, the shown value is one below Jobs.Count: 3 jobs give "2", while
				// zero jobs give "0".
				if (_jobsCount > 0)
					return (_jobsCount - 1).ToString();
				return _jobsCount.ToString();
			}
		}

		public string FormsCount
		{
			get
			{
				// While _count holds its initial -1, this getter sums GetEntityCount over every
				// job on each read.
				if (_count != -1)
					return _count.ToString();
				else
				{
					var jobs = this._project.Jobs;
					long count = 0;
					foreach (Job job in jobs)
					{
						count += job.GetEntityCount();
					}

					return count.ToString();
				}
			}
		}

		private long _count = -1;
		private int _jobsCount;

		public ProjectListItem(Project project)
		{
			_project = project;
		}

		public string TaskLabel
		{
			get { return TerraFlexStrings.Tasks; }
		}
	}
}
