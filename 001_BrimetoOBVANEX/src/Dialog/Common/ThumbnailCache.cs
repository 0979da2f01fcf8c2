/*
 * Keeps a disk cache of thumbnail bitmaps, one file per source image, thumbnail type and size,
 * behind a single static instance. Create must run first: it builds the thumbnail and temp
 * folders, trims the thumbnail folder and empties the temp folder. Each lookup maps the source
 * path to a cache file name through GetFileName. It then either loads that file or asks the
 * handler to build a bitmap for that name. The handler supplies the sizes, the file extension and
 * all bitmap work.
 */
using System;
using System.IO;
using System.Drawing;
using Brimeto.OBVANEX.Dialog.WindowsMobile;

namespace Brimeto.OBVANEX.Dialog.Common
{
	public enum ThumbnailType
	{
		FeatureList,
		ImageElement,
		Signature
	}

	public interface IThumbnailHandler
	{
		string FileExtension { get; }
		Size GetSize(ThumbnailType type);
		Bitmap FromFile(string thumbnailFileName);
		Bitmap CreateThumbnail(ThumbnailType type, Bitmap source, string thumbnailFileName);
		Bitmap CreateThumbnail(ThumbnailType type, string sourceFileName, string thumbnailFileName);
	}

	public class ThumbnailCache
	{
		/// <summary>
		/// Stays null until Create runs; a second Create replaces it with a new cache.
		/// </summary>
		public static ThumbnailCache Instance { get; private set; }

		private IThumbnailHandler _handler;
		private string _thumbnailFolder;
		private string _tempFolder;

		private ThumbnailCache()
		{
		}

		public Size GetSize(ThumbnailType type)
		{
			return _handler.GetSize(type);
		}

		public static void Create(string baseFolder, string userFolder, IThumbnailHandler handler)
		{
			Instance = new ThumbnailCache();
			Instance._handler = handler;
			// The folders must exist before the two purges, which list their files.
			Instance.CreateFolders(baseFolder, userFolder);
			// Passing false deletes nothing while the folder holds less than 5 MB, and then
			// deletes only files not accessed recently.
			Instance.PurgeThumbnailFolder(false);
			Instance.PurgeTempFolder();
		}

		public string GetTempFileName(string prefix)
		{
			// The name is the prefix, the local time to the second and a 32-digit hex GUID. It
			// always ends in .jpg, whatever extension the handler uses.
			DateTime now = DateTime.Now;
			// A unique part follows the time, so two calls in the same second return different paths.
			return Path.Combine(this._tempFolder, string.Format("{0}-{1}-{2:N}.jpg", prefix, now.ToString("yyyyMMdd-HHmmss"), Guid.NewGuid()));
		}

		public bool ThumbnailExists(ThumbnailType type, string imageFileName)
		{
			// Locking on the instance keeps lookups and thumbnail creation from overlapping
			// between threads.
			lock (this)
			{
				if (imageFileName == null)
					return false;

				// The cache key is the source's full path without extension plus the handler size.
				string thumbnailFileName = GetFileName(type, imageFileName);
				return File.Exists(thumbnailFileName);
			}
		}

		public Bitmap CreateThumbnail(ThumbnailType type, Bitmap source, string imageFileName)
		{
			lock (this)
			{
				string thumbnailFileName = GetFileName(type, imageFileName);
				// The check is on the source path, not on the bitmap, so an image with no file
				// behind it is never cached.
				if (!File.Exists(imageFileName))
				{
					return null; // Do not cache if the source image file does not exist
				}
				return _handler.CreateThumbnail(type, source, thumbnailFileName);
			}
		}
		public Bitmap GetThumbnail(ThumbnailType type, string imageFileName)
		{
			lock (this)
			{
				if (imageFileName == null)
					return null;

				string thumbnailFileName = GetFileName(type, imageFileName);
				// An existing thumbnail is returned unless the source file has changed since.
				if (File.Exists(thumbnailFileName) && File.GetLastWriteTime(thumbnailFileName) >= File.GetLastWriteTime(imageFileName))
				{
					return _handler.FromFile(thumbnailFileName);
				}

				if (!File.Exists(imageFileName))
				{
					return null; // Do not cache if the source image file does not exist
				}

				// The thumbnail is missing or older than the source, so the handler builds a new
				// one from the source file for the cache file name.
				return _handler.CreateThumbnail(type, imageFileName, thumbnailFileName);
			}
		}
		public string GetThumbnailFileName(ThumbnailType type, string imageFileName)
		{
			string fileName;
			lock (this)
			{
				// Called only to make sure the cache file exists; the bitmap it returns is not
				// kept. C# locks are reentrant, so the nested lock in GetThumbnail does not block.
				GetThumbnail(type, imageFileName);
				fileName = GetFileName(type, imageFileName);
			}
			return fileName;
		}

		private void CreateFolders(string baseFolder, string userFolder)
		{
			// Thumbnails go under the user folder, and temp files go under the base folder.
			_thumbnailFolder = Path.Combine(userFolder, "Thumbnails");
			if (!Directory.Exists(_thumbnailFolder))
			{
				Directory.CreateDirectory(_thumbnailFolder);
			}

			_tempFolder = Path.Combine(baseFolder, "Temp");
			if (!Directory.Exists(_tempFolder))
			{
				Directory.CreateDirectory(_tempFolder);
			}
		}

		/// <summary>
		/// The total size is summed first. With disposeAll set, every file is deleted whatever the
		/// size.
		/// </summary>
		public void PurgeThumbnailFolder(bool disposeAll)
		{
			string[] files = Directory.GetFiles(_thumbnailFolder);

			long size = 0;
			foreach (string fileName in files)
			{
				FileInfo file = new FileInfo(fileName);
				size += file.Length;
			}

			if (size < 5 * 1024 * 1024 && !disposeAll)
				return;	// Less than 5 Mb

			DateTime now = DateTime.Now;
			foreach (string fileName in files)
			{
				FileInfo file = new FileInfo(fileName);
				if (disposeAll)
				{
					File.Delete(fileName);
					continue;
				}

				TimeSpan diff = now.Subtract(file.LastAccessTime);
				// Days counts whole days, so a file last accessed 2 days 23 hours ago gives 2 and
				// is kept; at 3 days it is deleted.
				if (diff.Days > 2)
				{
					File.Delete(fileName);
				}
			}
		}

		/// <summary>
		/// Deletes every file in the temp folder; GetFiles lists no subfolders, so those stay.
		/// </summary>
		private void PurgeTempFolder()
		{
			string[] files = Directory.GetFiles(_tempFolder);
			foreach (string fileName in files)
			{
				File.Delete(fileName);
			}
		}

		/// <summary>
		/// Example: "C:\Photos\IMG01.jpg" at 64x48 with extension ".png" gives
		/// "Thumbnails\C__Photos_IMG01-64x48.png".
		/// </summary>
		private string GetFileName(ThumbnailType type, string sourceFileName)
		{
			// The size is part of the name, so changing a handler size makes new cache files
			// instead of reusing old ones.
			Size size = _handler.GetSize(type);
			// The full path is flattened into one name, so equal file names in different folders
			// get separate entries.
			string name = Path.ChangeExtension(Path.GetFullPath(sourceFileName), null).Replace(Path.DirectorySeparatorChar, '_').Replace(':', '_');
			return Path.Combine(_thumbnailFolder, name + "-" + size.Width.ToString() + "x" + size.Height.ToString() + _handler.FileExtension);
		}
	}
}
