using System;
using System.IO;
using GalaSoft.MvvmLight.Ioc;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	/// <summary>
	/// The pictures of projects, kept in the data folder as ProjectImages/&lt;project id&gt;.jpg; the
	/// blurred copy the home view shows behind its text is made once with the host's IBlur and kept
	/// beside it as &lt;project id&gt;_blur.jpg.
	/// </summary>
	public static class ImageHelper
	{
		public static string ProjectImagesFolder
		{
			get { return Path.Combine(ApplicationController.Instance.DataFolder, "ProjectImages"); }
		}

		/// <summary>
		/// The project's picture, or null when it has none.
		/// </summary>
		public static byte[] GetProjectImageData(Guid projectId)
		{
			string fileName = GetProjectImageFileName(projectId, false);
			return File.Exists(fileName) ? File.ReadAllBytes(fileName) : null;
		}

		public static bool ProjectBlurImageFileExists(Guid projectId)
		{
			return File.Exists(GetProjectImageFileName(projectId, true));
		}

		/// <summary>
		/// The blurred picture, made on first use; null when the project has no picture or the
		/// host has no IBlur.
		/// </summary>
		public static byte[] GetProjectBlurImageData(Guid projectId)
		{
			string fileName = GetProjectImageFileName(projectId, true);
			if (File.Exists(fileName))
				return File.ReadAllBytes(fileName);

			byte[] image = GetProjectImageData(projectId);
			if (image == null || !SimpleIoc.Default.IsRegistered<IBlur>())
				return null;
			byte[] blurred = Services.Get<IBlur>().DoBlur(image);
			if (blurred != null)
				File.WriteAllBytes(fileName, blurred);
			return blurred;
		}

		private static string GetProjectImageFileName(Guid projectId, bool blurred)
		{
			return Path.Combine(ProjectImagesFolder, projectId + (blurred ? "_blur" : string.Empty) + ".jpg");
		}
	}
}
