/*
 * Keeps the device's map cache folder in step with the map caches listed in the database, working
 * on a background thread. AssignmentsChanged starts a worker that runs in passes: it reads the
 * list on the main thread, finds missing downloads and local files that match no entry, and
 * deletes those files. It then downloads each missing zip, resuming partial files, checks its MD5,
 * extracts its .gpkg and marks the cache downloaded. One MapCacheSyncState per pass is shared by
 * the worker, the client event handlers and the stuck-download timer. A download with two minutes
 * of no progress aborts the worker, and the sync restarts five seconds later.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using Brimeto.MGISSDK.Data;
using Brimeto.MGISSDK.Data.Field;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.DataExchange;
using Brimeto.OBVANEX.Resources;
using Brimeto.OBVANEX.Utilities;
using Debug = System.Diagnostics.Debug;
using Path = System.IO.Path;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    public class MapCacheDownloader
    {
        /// <summary>
        /// DateTime ticks are 100 ns, so 10,000,000 ticks is one second; progress events closer
        /// together than this are dropped, except the final one.
        /// </summary>
        private const long EventFilterTime = 10000000;

        /// <summary>
        /// One client serves every download; its progress and completion events are hooked in the
        /// constructor and unhooked in Dispose.
        /// </summary>
        private readonly WebClient _webClient = new WebClient();
        private long _lastProgressReportTicks = DateTime.Now.Ticks;
        private ApplicationController _applicationController;
        private Thread _workerThread;
        /// <summary>
        /// Replaced with a fresh state at the start of each pass; read by the event handlers and
        /// the timer callback, and handed out with status and completion events.
        /// </summary>
        private MapCacheSyncState _syncState = null;
        /// <summary>
        /// Set by AssignmentsChanged and cleared by GetAssignments once the list is read; while it
        /// is set, deletes and downloads in the current pass stop and the worker loop runs another
        /// pass.
        /// </summary>
        private bool _assignmentsChanged = false;
        private bool _syncing = false;
        private bool _exiting = false;
        private bool _cancel = false;
        private bool _manualSync;
        private Timer _stuckDownloadTimer;

        public MapCacheDownloader()
        {
            _applicationController = ApplicationController.Instance;
            _webClient.DownloadProgressChanged += WebClient_DownloadProgressChanged;
            _webClient.DownloadFileCompleted += WebClient_DownloadFileCompleted;
            // Created disarmed, with both times infinite; it is armed for two minutes around each
            // download and re-armed on progress.
            _stuckDownloadTimer = new Timer(CheckForStuckDownload, null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Sets _exiting first so the worker and download loops stop at their next check, then
        /// stops the timer and cancels any download in flight; unlike CancelDownload it also
        /// unhooks the client events and drops the controller reference.
        /// </summary>
        public void Dispose()
        {
            _exiting = true;
            _stuckDownloadTimer.Change(Timeout.Infinite, Timeout.Infinite);
            _stuckDownloadTimer.Dispose();
            _stuckDownloadTimer = null;
            _webClient.DownloadProgressChanged -= WebClient_DownloadProgressChanged;
            _webClient.DownloadFileCompleted -= WebClient_DownloadFileCompleted;
            if (_syncing)
            {
                _webClient.CancelSync();
            }
            _workerThread = null;
            _applicationController = null;
        }

        /// <summary>
        /// Stops the current pass at its next check of _cancel; WorkerThreadStart clears the flag
        /// again, so a later AssignmentsChanged call can sync anew.
        /// </summary>
        public void CancelDownload()
        {
            _cancel = true;
            _stuckDownloadTimer.Change(Timeout.Infinite, Timeout.Infinite);
            if (_syncing)
            {
                _webClient.CancelSync();
            }
        }

        /// <summary>
        /// When manual sync begins.
        /// </summary>
        public event EventHandler MapCacheManualSyncStarted;

        /// <summary>
        /// When the status of the sync changes.
        /// </summary>
        public event MapCacheSyncStatusChangedEventHandler MapCacheStatusChanged;

        /// <summary>
        /// When an individual map cache has been downloaded.
        /// </summary>
        public event MapCacheDownloadCompletedEventHandler MapCacheDownloadCompleted;

        /// <summary>
        /// When the to-do list has been completely downloaded.
        /// </summary>
        public event MapCacheSyncCompletedEventHandler MapCacheSyncCompleted;

        /// <summary>
        /// If a worker is already syncing, only the flag is set and that worker picks up the
        /// change. Otherwise a new below-normal background thread starts, which does not keep the
        /// process alive on exit.
        /// </summary>
        public void AssignmentsChanged(bool manualSync)
        {
            _assignmentsChanged = true;
            _manualSync = manualSync;
            if (!_syncing)
            {
                _workerThread = new Thread(WorkerThreadStart);
                _workerThread.IsBackground = true;
                _workerThread.Priority = ThreadPriority.BelowNormal;
                _workerThread.Start();
            }
        }

        private void WorkerThreadStart()
        {
            // _syncing tells AssignmentsChanged and the cancel paths that a worker is running; in
            // this method it is cleared only when the loop ends without an exception.
            _syncing = true;
            _cancel = false;

            try
            {
                if (!Directory.Exists(_applicationController.MapCacheFolder))
                {
                    Directory.CreateDirectory(_applicationController.MapCacheFolder);
                }

                if (_manualSync)
                {
                    MapCacheManualSyncStarted?.Invoke(this, new EventArgs());
                }

                while (_assignmentsChanged && !_exiting)
                {
                    // Each pass rebuilds the state from scratch, so work from a pass cut short by
                    // new assignments is recalculated rather than carried over.
                    _syncState = new MapCacheSyncState();
                    
                    if (_cancel || _exiting)
                        break;

                    // Sizes are summed from the list before anything changes, and stale files are
                    // deleted before any download, so their space is free before the first disk
                    // check.
                    var assignments = GetAssignments();
                    CalculateAddsAndRemoves(assignments, out long totalFileSizeToDownload, out long largestFileSize);
                    _syncState.TotalBytesToGet = totalFileSizeToDownload;
                    _syncState.TotalBytesLeft = totalFileSizeToDownload;
                    _syncState.LargestFileSize = largestFileSize;
                    DeleteMapCaches();
                    DownloadAndUnzipMapCaches();
                }
                _syncing = false;
            }
            catch (ThreadAbortException)
            {
                // Reached when CheckForStuckDownload aborts this thread; that callback raises
                // completion and restarts the sync itself.
                Log.Instance.ErrorFormat("MapCache Downloader: Download has timed-out.");
            }
            catch (Exception e)
            {
                Log.Instance.ErrorFormat("MapCache Downloader: {0}", e.Message);
            }
            finally
            {
                // Always raise the sync completed event.
                MapCacheSyncCompleted?.Invoke( new MapCacheSyncResult(_syncState));
            }
        }

        /// <summary>
        /// The database read and the clearing of _assignmentsChanged run in one main-thread call,
        /// so a change signalled after the read leaves the flag set for another pass.
        /// </summary>
        private List<MapCache> GetAssignments()
        {
            var assignments = new List<MapCache>();
            Services.Get<IMainThreadInvoker>().InvokeOnMainThread(() =>
            {
                assignments = MapCache.GetMapCaches(_applicationController.DataManager);
                _assignmentsChanged = false;
            });
            return assignments;
        }

        /// <summary>
        /// Based on what MapCaches are in the database and what files exist on the device, figure out what needs to be downloaded
        /// and what needs to be deleted.
        /// </summary>
        private void CalculateAddsAndRemoves(List<MapCache> assignments, out long totalFileSize, out long largestFileSize)
        {
            // Each file in the cache folder is a delete candidate unless some assignment's
            // LocalFileName shares its name without extension. For an assignment "Area1.zip", both
            // "Area1.zip" and "Area1.gpkg" stay while "Old.gpkg" is deleted.
            var filesOnDevice = Directory.GetFiles(_applicationController.MapCacheFolder);
            totalFileSize = 0;
            largestFileSize = 0;

            foreach (var assignment in assignments)
            {
                // Already-downloaded caches are not fetched again, but they still protect their
                // files from deletion below.
                if (assignment.Downloaded)
                {
                    continue;
                }

                // Example: pending caches of 300 MB and 500 MB give a total of 800 MB and a
                // largest size of 500 MB.
                totalFileSize += assignment.FileSize;
                if(largestFileSize < assignment.FileSize)
                {
                    largestFileSize = assignment.FileSize;
                }

                _syncState.MapCachesToDownload.Add(assignment);
            }

            _syncState.FilesToDelete =  filesOnDevice.Where(localFile => !assignments.Any(assignment =>
                Path.GetFileNameWithoutExtension(assignment.LocalFileName) ==
                Path.GetFileNameWithoutExtension(localFile))).ToList();
        }

        private void DeleteMapCaches()
        {
            // Only successful deletes are recorded; files that fail or are already gone are left
            // out of FilesDeleted.
            var filesDeleted = new List<string>();
            foreach (var fileName in _syncState.FilesToDelete)
            {
                if (_assignmentsChanged)
                {
                    break; // look to quit this process early when the assignments change again
                }

                if (DeleteMapCache(fileName))
                {
                    filesDeleted.Add(fileName);
                }
            }
            _syncState.FilesDeleted = filesDeleted;
        }

        /// <summary>
        /// Returns true only when the file existed and was removed; a missing file or any error
        /// gives false, and the in-use case is logged separately.
        /// </summary>
        public bool DeleteMapCache(string fileName)
        {
            if (File.Exists(fileName))
            {
                try
                {
                    File.Delete(fileName);
                    return true;
                }
                catch (IOException) //Cannot delete file if it still in use
                {
                    Log.Instance.ErrorFormat("MapCache {0} cannot be deleted as it is in use.", fileName);
                }
                catch (Exception e)
                {
                    Log.Instance.ErrorFormat("MapCache {0} cannot be deleted because {1}", fileName, e.Message);
                }
            }
            return false;
        }

        /// <summary>
        /// Works through pending caches in list order. For each it resumes, accepts or restarts the
        /// download by comparing the local file size with the expected size, then unzips on success
        /// or deletes the local file on failure.
        /// </summary>
        private void DownloadAndUnzipMapCaches()
        {
            for (var index = 0; index < _syncState.MapCachesToDownload.Count; index++)
            {
                var mapCache = _syncState.MapCachesToDownload[index];
                Log.Instance.InfoFormat("Downloading mapcache {0}", mapCache.Name);
                // Checked before each file, so a cancel, exit or new assignment list stops the
                // loop between files.
                if (_assignmentsChanged || _exiting || _cancel) break;

                _syncState.CurrentFile = mapCache;
                // One-based counter for status messages: the first file shows as 1 of N.
                _syncState.CurrentDownloadIndex += 1;
                _syncState.DownloadSuccess = false;
                _syncState.ErrorMessage = null;
                var uriSource = mapCache.Uri;
                var localfile = mapCache.LocalFileName;
                try
                {
                    // Needs more than 2.2 times the file size free, e.g. a 100 MB zip needs over
                    // 220 MB.
                    if (!HasEnoughDiskSpaceToDownload(mapCache.FileSize))
                    {
                        string[] sizes = {"B", "KB", "MB", "GB"};
                        // Remaining bytes plus the largest file are shrunk by integer division to
                        // the largest unit up to GB. For example, 3,221,225,472 bytes gives 3 GB,
                        // and 1,536 bytes gives 1 KB because the remainder is dropped.
                        long bytesNeeded = _syncState.TotalBytesLeft + _syncState.LargestFileSize;
                        int order = 0;
                        while (bytesNeeded >= 1024 && order < sizes.Length - 1)
                        {
                            order++;
                            bytesNeeded = bytesNeeded / 1024;
                        }
                        Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
                        {
                            Services.Get<IAlertService>().Show("", TerraFlexStrings.NotEnoughDiskSpaceFormat($"{bytesNeeded:0.#} {sizes[order]}"));
                        });
                        
                        
                        Log.Instance.ErrorFormat($"Not enough diskspace available to download mapcaches. Need {bytesNeeded:0.#} {sizes[order]} free.");
                        // Stops the rest of the list, not only this file.
                        break;
                    }
                    // Armed before the transfer starts; if no progress event re-arms it within two
                    // minutes, CheckForStuckDownload aborts this thread.
                    _stuckDownloadTimer.Change(120000, 120000); // 2 minutes
                    // check if a partial file has been downloaded
                    // get file if it exists & partial size
                    if (File.Exists(localfile))
                    {
                        var file = new FileInfo(localfile);
                        var size = file.Length;
                        // Resume if it has started to be downloaded
                        if (size < mapCache.FileSize)
                        {
                            // A shorter file is treated as a partial download and resumed from its
                            // current length.
                            _webClient.ResumeFile(new Uri(uriSource), localfile, size);
                        }
                        else if (size == mapCache.FileSize)
                        {
                            // A file of exactly the expected size is accepted without downloading
                            // again and without the MD5 check in WebClient_DownloadFileCompleted.
                            _syncState.DownloadSuccess = true;
                        }
                        else // if file is too big, start the download over.
                        {
                            // A file larger than expected is downloaded again from the start.
                            _webClient.DownloadFile(new Uri(uriSource), localfile);
                        }
                    }
                    else
                    {
                        _webClient.DownloadFile(new Uri(uriSource), localfile);
                    }
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception ex)
                {
                    Log.Instance.ErrorFormat(ex.Message);
                }
                finally
                {
                    // The null check matters because Dispose may have disposed and nulled the
                    // timer while this download was running.
                    _stuckDownloadTimer?.Change(Timeout.Infinite, Timeout.Infinite);
                }

                // On exit or cancel the local file is kept rather than deleted, so a later pass
                // can resume it.
                if (_exiting || _cancel) break;

                // DownloadSuccess was reset to false for this file and is set only by the
                // equal-size branch above or by WebClient_DownloadFileCompleted.
                if (_syncState.DownloadSuccess && UnzipAndCopy())
                {
                    _syncState.MapCachesDownloaded.Add(mapCache);
                    _syncState.TotalBytesLeft -= mapCache.FileSize;
                    MapCacheDownloadCompleted?.Invoke(_syncState.CurrentFile);
                    
                }
                else
                {
                    Log.Instance.ErrorFormat("Mapcache {0} download unsuccessful. {1}", _syncState.CurrentFile.Name, _syncState.ErrorMessage);
                    // Deleting the zip makes the next pass download this cache from the beginning.
                    DeleteMapCache(localfile);
                }
            }
            // Cleared once the list ends, so later progress events find no current file.
            _syncState.CurrentFile = null;
        }


        private bool HasEnoughDiskSpaceToDownload(long fileSize)
        {
            return Services.Get<ISystemInformation>().FreeHardDiskSpace > 2.2 * fileSize;
        }

        /// <summary>
        /// Extracts the first .gpkg entry of the zip into the cache folder as the zip's base name
        /// plus ".gpkg", overwriting any old copy. It then records the new path and the Downloaded
        /// flag on the cache. The zip is deleted whatever the outcome.
        /// </summary>
        private bool UnzipAndCopy()
        {
            Log.Instance.InfoFormat("Unzipping mapcahce {0}", _syncState.CurrentFile.Name);
            MapCacheStatusChanged?.Invoke(new MapCacheSyncStatus(_syncState,
                TerraFlexStrings.UnzippingMapCacheDetailsFormat(_syncState.CurrentDownloadIndex, _syncState.MapCachesToDownload.Count)));

            var success = false;

            var zipFile = _syncState.CurrentFile.LocalFileName;
            var newFileName = Path.GetFileNameWithoutExtension(zipFile) + ".gpkg";
            var newLocalFile = Path.Combine(_applicationController.MapCacheFolder, newFileName);
            var startTicks = DateTime.Now.Ticks;

            try
            {
                using (FileStream fs = new FileStream(zipFile, FileMode.Open))
                using (System.IO.Compression.ZipArchive archive = new System.IO.Compression.ZipArchive(fs))
                {
                    var file = archive.Entries.FirstOrDefault(p => p.Name.EndsWith(".gpkg"));
                    // Only the first .gpkg entry is extracted; a zip without one fails.
                    if (file == null)
                        throw new InvalidDataException("The map cache holds no .gpkg file.");
                    file.ExtractToFile(newLocalFile, true);
                }

                _syncState.CurrentFile.LocalFileName = newLocalFile;
                _syncState.CurrentFile.Downloaded = true;
                // Only this branch sets success, so without a logged-in user the .gpkg is
                // extracted but the caller still logs a failure and deletes the zip path.
                if (_applicationController.IsUserLoggedIn)
                {
                    // update datamanager
                    Services.Get<IMainThreadInvoker>().InvokeOnMainThread(() =>
                        {
                            _syncState.CurrentFile.UpdateInDatabase(_applicationController.DataManager);
                        }
                    );
                    success = true;
                }


                // The two commas before the decimal point divide by 1,000,000, so 52,400,000 bytes
                // logs as 52.4M; ticks divided by 10,000,000 give seconds.
                Log.Instance.Info($"Unzipping {_syncState.CurrentFile.FileSize.ToString("#,###,,.#M")} took {(DateTime.Now.Ticks - startTicks)/10000000.0}s");
            }
            catch (Exception ex)
            {
                _syncState.ErrorMessage = ex.Message;
                success = false;
                Log.Instance.Error($"unzipping {_syncState.CurrentFile.Name} failed. {ex.Message}");
                Log.Instance.Error(ex.StackTrace);
            }
            try
            {
                File.Delete(zipFile);
            }
            catch (Exception e)
            {
                Log.Instance.Error($"Failed to delete original zip after unpacking. {e.Message}");
            }
            return success;
        }

        /// <summary>
        /// Called by the stuckDownloadTimer after 2 minutes without download progress.
        /// </summary>
        private void CheckForStuckDownload(object state)
        {
            // Runs on a timer thread: it aborts the worker, reports the pass as finished, waits
            // five seconds, then starts a new manual sync; errors from the abort are only logged.
            try
            {
                // no progress, download has timed out or is otherwise stuck, abort it.
                _workerThread.Abort();
            }
            catch (Exception e)
            {
                Log.Instance.DebugFormat("Thread abort error. {0}", e.Message);
            }
            finally
            {
                _workerThread = null;
                _stuckDownloadTimer.Change(Timeout.Infinite, Timeout.Infinite);
                _syncing = false;
                // Always raise the sync completed event.
                MapCacheSyncCompleted?.Invoke(new MapCacheSyncResult(_syncState));
                
                // The five-second pause blocks this timer callback thread, not the worker or the
                // main thread.
                Thread.Sleep(5000);
                AssignmentsChanged(true);
            }
        }

        private void WebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Reports at most about once a second, plus the moment BytesReceived equals the
            // expected size; each report re-arms the stuck timer, so only two minutes without a
            // report counts as stuck.
            if ((_lastProgressReportTicks + EventFilterTime) < DateTime.Now.Ticks || e.BytesReceived == _syncState.CurrentFile.FileSize)
            {
                _stuckDownloadTimer.Change(120000, 120000); // 2 minutes
                _lastProgressReportTicks = DateTime.Now.Ticks;

                if (MapCacheStatusChanged != null)
                {
                    if (_syncState.CurrentFile != null)
                    {
                        // Multiplying by 100 before dividing keeps the integer percent exact to
                        // the unit: 50,000 of 200,000 bytes gives 25.
                        var percent = (int)((e.BytesReceived * 100) / _syncState.CurrentFile.FileSize);
                        var message = TerraFlexStrings.MapCacheDownloadingStatusFormat(_syncState.CurrentDownloadIndex, _syncState.MapCachesToDownload.Count, percent);
                        MapCacheStatusChanged(new MapCacheSyncStatus(_syncState, message));
                    }
                }
            }
        }
        
        private void WebClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Success needs no error and no cancel, and then the file's MD5 must also match; on
            // any failure ErrorMessage says why, for the download loop to log.
            _syncState.DownloadSuccess = e.Error == null && !e.Cancelled;
            

            if (_syncState.DownloadSuccess)
            {
                using (MD5 md5 = MD5.Create())
                {
                    using (FileStream stream = File.OpenRead(_syncState.CurrentFile.LocalFileName))
                    {
                        var hash = md5.ComputeHash(stream);
                        // very easy way to convert bytes to hex string
                        var checkSum = BitConverter.ToString(hash).Replace("-", "").ToLower();
                        if (checkSum != _syncState.CurrentFile.MD5.ToLower())
                        {
                            _syncState.DownloadSuccess = false;
                            _syncState.ErrorMessage = $"MD5 Hash does not match expected value for file {_syncState.CurrentFile.LocalFileName}.";
                        }
                    }
                }
            }
            else
            {
                if (e.Cancelled)
                {
                    _syncState.ErrorMessage = "MapCache download was cancelled.";
                }
                else
                {
                    _syncState.ErrorMessage = e.Error.Message;
                }
            }
        }
    }

    /// <summary>
    /// Current state of things
    /// </summary>
    public class MapCacheSyncState
    {
        /// <summary>
        /// All four lists start empty, so a pass stopped early still reports empty lists rather
        /// than null.
        /// </summary>
        public MapCacheSyncState()
        {
            MapCachesToDownload = new List<MapCache>();
            FilesToDelete = new List<string>();
            MapCachesDownloaded = new List<MapCache>();
            FilesDeleted = new List<string>();
        }

        public List<MapCache> MapCachesToDownload { get; set; }

        public List<string> FilesToDelete { get; set; }

        public List<MapCache> MapCachesDownloaded { get; set; }

        public List<string> FilesDeleted { get; set; }

        /// <summary>
        /// MapCache that is currently being downloaded.
        /// </summary>
        public MapCache CurrentFile { get; set; }

        /// <summary>
        /// Incremented before each attempt, including failed ones, so it counts attempts rather
        /// than successes.
        /// </summary>
        public int CurrentDownloadIndex {get; set; }
        
        public bool DownloadSuccess { get; set; }

        public string ErrorMessage { get; set; }

        public long TotalBytesToGet { get; set; }

        /// <summary>
        /// Starts equal to TotalBytesToGet and drops only when a cache both downloads and unzips
        /// successfully.
        /// </summary>
        public long TotalBytesLeft { get; set; }

        public long LargestFileSize { get; set; }
    }
}
