using System;
using System.IO;
using Brimeto.MGISSDK.Data.Common;
using Brimeto.MGISSDK.Data.Field;
using Brimeto.OBVANEX.DataExchange;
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

		/// <summary>
		/// Where a photo or signature value of a feature is: a binary object of the device (its
		/// file, and a thumbnail made beside it), else the address of an image on the server and
		/// the files in the binary-objects folder that it and its thumbnail are fetched to. A
		/// thumbnail is made once.
		/// </summary>
		public static ImageAttributeInfo GetImageAttributeInfo(Entity entity, object value)
		{
			var info = new ImageAttributeInfo();
			string fileName = ApplicationController.Instance.DataManager.BinaryObjectHandler.GetFileName(value);
			if (fileName != null)
			{
				info.ImageFileName = fileName;
				string thumbnail = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName) + "_thumbnail.jpg");
				info.ThumbnailImageFileName = File.Exists(thumbnail) || !File.Exists(fileName) ? thumbnail : Thumbnail.Create(fileName);
				return info;
			}

			Uri uri;
			if (value != null && Uri.TryCreate(value.ToString(), UriKind.Absolute, out uri))
			{
				string name = Path.GetFileNameWithoutExtension(uri.AbsolutePath);
				info.ImageUrl = uri.ToString();
				info.ImageFileName = Path.Combine(ApplicationController.Instance.BinaryObjectsFolder, name + Path.GetExtension(uri.AbsolutePath));
				info.ThumbnailImageFileName = Path.Combine(ApplicationController.Instance.BinaryObjectsFolder, name + "_thumbnail.jpg");
			}
			return info;
		}

		private static string GetProjectImageFileName(Guid projectId, bool blurred)
		{
			return Path.Combine(ProjectImagesFolder, projectId + (blurred ? "_blur" : string.Empty) + ".jpg");
		}
	}
}
