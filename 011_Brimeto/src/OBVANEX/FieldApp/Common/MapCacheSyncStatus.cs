using System.Collections.Generic;
using Brimeto.MGISSDK.Data.Field;
using Brimeto.MGISSDK.Utilities;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    /// <summary>
    /// Tracks the state of a map cache synchronization (download/deletion)
    /// </summary>
    public class MapCacheSyncStatus
    {
        #region PROPERTIES
        /// <summary>
        /// The percentage done of the file currently being downloaded
        /// </summary>
        public int CurrentFilePercentDone { get; private set; }

        /// <summary>
        /// The index of the file currently being downloaded
        /// </summary>
        public int CurrentFileIndex { get; private set; }

        /// <summary>
        /// The total number of downloads already complete
        /// </summary>
        public int DownloadsComplete { get; private set; }

        /// <summary>
        /// The total number of files to download
        /// </summary>
        public int FileCount { get; private set; }

        /// <summary>
        /// The progress message to show
        /// </summary>
        public string Message { get; private set; }
        #endregion // PROPERTIES

        #region CONSTRUCTORS
        /// <summary>
        /// Snapshot of the sync state at the time of the call; later changes to the state's
        /// counters are not reflected here. CurrentFilePercentDone is never set by this constructor
        /// and stays 0.
        /// </summary>
        public MapCacheSyncStatus(MapCacheSyncState state, string message)
        {
            // Counts are read directly from the state's lists, so a null list on the state throws
            // here.
            FileCount = state.MapCachesToDownload.Count;
            DownloadsComplete = state.MapCachesDownloaded.Count;
            CurrentFileIndex = state.CurrentDownloadIndex;

            Message = message;
        }
        #endregion // CONSTRUCTORS
    }

    public class MapCacheSyncResult
    {
        #region PROPERTIES
        /// <summary>
        /// The map cache that were downloaded
        /// </summary>
        public List<MapCache> MapCachesAdded { get; private set; }

        /// <summary>
        /// The map caches that were deleted
        /// </summary>
        public List<string> FilesDeleted { get; private set; }

        /// <summary>
        /// Indicates if the .Sync must stop because of an non-recoverable error (such as cannot write file to device, error communicating 
        ///    with server during a POST, etc).
        /// </summary>
        public bool EndedInError { get; private set; }

        /// <summary>
        /// Contains an error message if <see cref="EndedInError"/> is <c>true</c>.
        /// </summary>
        public string ErrorMessage { get; private set; }
        #endregion // PROPERTIES

        #region CONSTRUCTORS
        public MapCacheSyncResult(MapCacheSyncState state)
        {
            // The lists are assigned by reference, not copied, so further changes to the state's
            // lists show up in this result.
            MapCachesAdded = state.MapCachesDownloaded;
            FilesDeleted = state.FilesDeleted;

            // An error is signalled only by a non-null message; an empty string still counts as an
            // error.
            EndedInError = (state.ErrorMessage != null);
            ErrorMessage = state.ErrorMessage;
        }
        #endregion // CONSTRUCTORS
    }
}
