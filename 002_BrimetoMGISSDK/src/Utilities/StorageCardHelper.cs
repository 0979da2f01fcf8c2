namespace Brimeto.MGISSDK.Utilities
{
	using System.IO;
	using System;

	/// <summary>
	/// Detects the presence of a storage card and least returns the storage card directory
	/// </summary>
	public class StorageCardHelper
	{
		#region Public Methods
		/// <summary>
		/// Returns the directory where the storage card is mounted (an empty string if no storage card has been found)
		/// 
		/// For example, "\StorageCard".
		/// 
		/// The trailing slash is not included.
		/// 
		/// If there are multiple storage cards on a device, this method will return the directory
		/// of the last one found on the system. It's difficult to determine which is a true storage
		/// card as opposed to a false positive (such as a mounted network drive or Pocket Outlook
		/// archive file). A false positive might be returned on a system that has no storage
		/// card.
		/// </summary>
		public static string StorageCardDirectory
		{
			get
			{
				UpdateStorageCardInfo();
				return _storageCardDirectory;
			}
		}

		/// <summary>
		/// Tests to see if the storage card is currently mounted.
		/// </summary>
		public static bool IsStorageCardPresent
		{
			get
			{
				UpdateStorageCardInfo();
				return _isStorageCardPresent;
			}
		}

		/// <summary>
		/// Tests to see if a path is on a storage card. Note: this method 
		/// will not detect the presence of a storage card.
		/// 
		/// For example ...
		/// 
		///		if(StorageCardHelper.IsOnStorageCard(Path.GetFullPath(fileToSave)))
		///		{ ... }
		/// </summary>
		public static bool IsOnStorageCard(string path)
		{
			string storageCardDirectory = StorageCardDirectory;
			return (storageCardDirectory != String.Empty) && path.StartsWith(storageCardDirectory);
		}
		#endregion

		#region Private Methods
		private static void UpdateStorageCardInfo()
		{
			// The lock is taken on the current string, and the field is reassigned below. Threads
			// can therefore lock different objects.
			lock(_storageCardDirectory)
			{
				// Perform a slow search for the storage card
				// only if the card has been removed, or if the
				// last search is old enough

				bool doSearch = false;

				int ticks = Environment.TickCount;
					
				// While no card is present, the slow search runs at most once every 2000 ms. While
				// a card is present, the search runs only if its directory disappears.
				if( !_isStorageCardPresent )
					doSearch = (ticks - _lastSearchTickCount) >= SearchInterval;
				else
					doSearch = !Directory.Exists(_storageCardDirectory);
	
				if( doSearch )
				{
					_lastSearchTickCount = ticks;
					_isStorageCardPresent = false;
					_storageCardDirectory = String.Empty;

					// Get the root path
					DirectoryInfo info = new DirectoryInfo("\\");

					// Search for the storage card
					const FileAttributes searchFlags = FileAttributes.Directory | FileAttributes.Temporary;
					FileSystemInfo[] systemInfoArray = info.GetFileSystemInfos();

					foreach( FileSystemInfo systemInfo in systemInfoArray )
					{ 
						if ((systemInfo.Attributes & searchFlags) == searchFlags)
						{
							// There is no break, so the last matching folder wins.
							_storageCardDirectory = systemInfo.FullName.ToString();
							_isStorageCardPresent = true;
						}
					}
				}
			}
		}
		#endregion

		#region Private Fields
		private static string _storageCardDirectory = String.Empty;
		private static bool _isStorageCardPresent = false;
		private static int _lastSearchTickCount = 0;

		private const int SearchInterval = 2000;
		#endregion
	}
}
