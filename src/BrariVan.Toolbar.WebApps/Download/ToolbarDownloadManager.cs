using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SingleInstance;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.WebApps.Download
{
    /// <summary>
    /// Processes browser downloads.
    /// Alleviates some of the work that is delegated to the host browser.
    /// </summary>
    [ManualRegistration]
    internal class ToolbarDownloadManager : IToolbarDownloadManager
    {
        private static ILog Log = LogManager.GetLogger<ToolbarDownloadManager>();
        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        private readonly IDownloadPreviewer _downloadPreview;
        private readonly IDownloadDisplay _downloadDisplay;
        private readonly INonExecutableFileOpener _nonExecutableFileOpener;
        private readonly IPathService _pathService;
        private readonly IFileSystem _fileSystem;
        private readonly IWebBrowserHostCache _webBrowserHostCache;
        private readonly ISingleInstanceWindowService<IDownloadsViewModel> _singleInstanceWindowService;
        private readonly IDownloadsViewModel _downloadsViewModel;
        private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
        private readonly IUserMessageService _userMessageService;

        // a dowload maybe be a part of a group (i.e. saving all the links) or a single download
        private readonly ConcurrentDictionary<UInt64, DownloadInfo> _downloads = new ConcurrentDictionary<ulong, DownloadInfo>();
        private readonly ConcurrentDictionary<int, DownloadStatus> _downloadGroupStatus = new ConcurrentDictionary<int, DownloadStatus>();
        private readonly string _sessionDownloadTempDirPath;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ToolbarDownloadManager(
            IToolbarDirectoriesProvider toolbarDirectoriesProvider,
            IDownloadPreviewer downloadPreview,
            IDownloadDisplay downloadDisplay,
            INonExecutableFileOpener nonExecutableFileOpener,
            IPathService pathService,
            IFileSystem fileSystem,
            IWebBrowserHostCache webBrowserHostCache,
            IDownloadsViewModel downloadsViewModel,
            ISingleInstanceWindowService<IDownloadsViewModel> singleInstanceWindowService,
            IAutopushAnalyticServiceClient autopushAnalyticServiceClient,
            IUserMessageService userMessageService)
        {
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
            _downloadPreview = downloadPreview;
            _downloadDisplay = downloadDisplay;
            _nonExecutableFileOpener = nonExecutableFileOpener;
            _pathService = pathService;
            _fileSystem = fileSystem;
            _webBrowserHostCache = webBrowserHostCache;
            _downloadsViewModel = downloadsViewModel;
            _singleInstanceWindowService = singleInstanceWindowService;
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
            _userMessageService = userMessageService;

            _downloadPreview.CancelCallback = PreviewCancel;
            _downloadPreview.OpenCallback = PreviewOpen;
            _downloadPreview.SaveAllCallback = PreviewSaveAll;
            _downloadPreview.SaveCallback = PreviewSave;

            _downloadDisplay.CancelCallback = CancelDownload;
            _downloadDisplay.ShowFileCallback = ShowFileCallback;
            _downloadDisplay.OpenFileCallback = OpenFileCallback;
            _downloadDisplay.RemoveFromHistoryCallback = RemoveFromHistory;
            _downloadDisplay.DeleteFileCallback = DeleteFile;
            _downloadDisplay.ClearDownloadHistoryCallback = ClearDownloadHistory;

            // A random folder name is picked once per instance, so every Open in this session
            // shares one folder.
            _sessionDownloadTempDirPath = Path.Combine(_toolbarDirectoriesProvider.RootTempDirectory, System.IO.Path.GetRandomFileName());
        }

        /// <summary>
        /// This method prevents the user from downloading a file that will not fit onto their device.
        /// </summary>
        /// <param name="totalBytes"> The size of the file in bytes </param>
        /// <param name="filePath"> The path the file is going to be downloaded to </param>
        /// <param name="fileName"> The filename of the file being downloaded </param>
        /// <returns></returns>
        public bool CheckInsufficientDiskSpace(long totalBytes, string filePath, string fileName)
        {
            DriveInfo driveInfo = new DriveInfo(filePath);
            // if the file fits in the current disk, then it is not an insufficient disk space error.
            if (totalBytes < driveInfo.AvailableFreeSpace)
            {
                return false;
            }

            // else it is an insufficient disk space error

            // "C:\Program Files" => "C:"
            string rootDir = Path.GetPathRoot(filePath);
            string fileSizeRepresentation = FileSizeHelper.GetFileSizeRepresentation(totalBytes);
            // insufficient disk space error message displayed to the user will look something like the sentence 
            // bellow
            // 'The file you are attempting to save (Name of File) is larger than the available space 
            // on C: (Mbs) (Size Available Mbs) file(s) free
            string availableFreeSpaceString = FileSizeHelper.GetFileSizeRepresentation(driveInfo.TotalFreeSpace);

            var userMessageBody = this._userMessageService.GetMessage(
                UserMessageType.ErrorOnFileDownloadInsufficientDiskSpace,
                rootDir.Substring(0, 2),
                fileSizeRepresentation,
                availableFreeSpaceString,
                fileName
            );

            // The message is shown without waiting for it, so this method returns straight away on
            // the browser's thread.
            TaskHelper.IgnoreAwait(this._userMessageService.Show(userMessageBody));

            return true;
        }

        /// <summary>
        /// Download has been started in the browser.
        /// </summary>
        public string DownloadStarted(int browserId, uint downloadId, DownloadInfoDto downloadInfoDto)
        {
            Log.Info($"Received download: Browser Id:{browserId}. ID: {downloadId}. URI: {downloadInfoDto.DownloadUri}. Suggested name: {downloadInfoDto.SuggestedFileName}.");

            // temporary file name will look like this: "C:\WINDOWS\TEMP\tmpA9F8.zip"
            // we need to change it to user temp directory

            string downloadTempDir = _toolbarDirectoriesProvider.RootTempDirectory;

            // download file size is given in the dowload handler
            // so the first possible place we can learn the size is here
            // we need to check that the disk has enough free space for this download
            if( this.CheckInsufficientDiskSpace(downloadInfoDto.TotalBytes, downloadTempDir, downloadInfoDto.SuggestedFileName) )
            {
                // An empty path tells the caller not to go on with the download. Nothing is
                // registered or previewed in that case.
                return string.Empty;
            }

            // The entry is registered before the preview is shown, so GUI callbacks and later
            // browser events can find it by key.
            DownloadInfo download = AddDownload(browserId, downloadId, downloadInfoDto);
            Log.Info($"Assigned key {Str(download)}.");

            // Controller will write the downloaded data into this path
            // We cannot do it from here because download event arrives in IO thread of the browser.
            Log.Info($"Temporarily saving {Str(download)}. Temp path: '{download.TempPath}'.");

            _downloadPreview.PreviewDownload(download);

            ShowDownloadsWindow();

            Log.Info($"Registered {Str(download)}.");

            // The browser writes the data to this temp path. Moving it to the chosen target
            // happens in TryComplete.
            return download.TempPath;
        }

        /// <summary>
        /// Download progress has been changed.
        /// </summary>
        public void DownloadUpdated(int browserId, uint downloadId, int? percentComplete)
        {
            Log.Info($"Received download update: Browser Id:{browserId}. ID: {downloadId}. PercentComplete: {percentComplete}.");
            DownloadInfo download = GetDownloadInfo(browserId, downloadId);
            if (download == null)
            {
                Log.Warn($"Couldn't update download {downloadId} from browser {browserId}. Download not found.");
                return;
            }

            // A null percentage is shown as 0.
            download.ProgressPercent = percentComplete ?? 0;
            Log.Info($"Updated {Str(download)}. PercentComplete: {percentComplete}.");
        }

        /// <summary>
        /// Download complete.
        /// </summary>
        public void DownloadComplete(int browserId, uint downloadId)
        {
            Log.Info($"Received download completion: Browser Id:{browserId}. ID: {downloadId}.");
            DownloadInfo download = GetDownloadInfo(browserId, downloadId);
            if (download == null)
            {
                Log.Warn($"Couldn't complete download {downloadId} from browser {browserId}. Download not found.");
                return;
            }

            // change state
            // There is a not-so-small race condition here with these possible events from the GUI:
            //      PreviewCancel() - necessary if the user clicks out of the preview after downloading the file
            //      PreviewOpen()
            //      PreviewSave() 
            // To avoid it, we'll need to lock the class here and in those events
            lock (download)
            {
                // note that DownloadCanceled() may also arrive invoked before with Status -> Cancelled

                download.Status = DownloadStatus.Complete;
                // This runs under the same lock as AcknowledgeInProgress, so a status change and
                // completion cannot interleave with a user choice.
                TryComplete(download);
            }

            Log.Info($"Handled completion {Str(download)}.");
        }

        /// <summary>
        /// Download cancelled by the browser.
        /// </summary>
        public void DownloadCanceled(int browserId, uint downloadId)
        {
            Log.Info($"Received download cancellation: Browser Id:{browserId}. ID: {downloadId}.");
            DownloadInfo download = GetDownloadInfo(browserId, downloadId);
            if (download == null)
            {
                Log.Warn($"Couldn't mark cancelled download {downloadId} from browser {browserId}. Download not found.");
                return;
            }
            // Once cancelled, the status stays cancelled; repeated cancellations only log once.
            if (download.Status != DownloadStatus.Cancelled)
            {
                // This may arrive in unexpected order after DownloadComplete(), so we double-check
                download.Status = DownloadStatus.Cancelled;
                Log.Info($"Marked cancelled {Str(download)}.");
            }
        }

        /// <summary>
        /// Failed to download the file from the remote host.
        /// </summary>
        public void DownloadFailed(int browserId, uint downloadId)
        {
            Log.Info($"Received download failure: Browser Id:{browserId}. ID: {downloadId}.");

            DownloadInfo download = GetDownloadInfo(browserId, downloadId);
            if (download == null)
            {
                Log.Warn($"Couldn't mark failed download {downloadId} from browser {browserId}. Download not found.");
                return;
            }

            download.Status = DownloadStatus.Failed;
            // Clearing TotalBytes hides the stale expected size for the failed item.
            download.TotalBytes = null;
            _downloadPreview.RemoveDownload(download);
            // The failed download still appears in the history list so the user sees the failure.
            _downloadDisplay.AddDownload(download);

            Log.Info($"Deleting temp file for {Str(download)}. Temp path: '{download.TempPath}'.");
            _fileSystem.DeleteFileSafe(download.TempPath);

            Log.Info($"Marked failed {Str(download)}.");
        }

        #region Events from the GUI

        /// <summary>
        /// User inside the preview element selected 'Do not save'.
        /// </summary>
        private void PreviewCancel(DownloadInfo download)
        {
            Log.Info($"Received PreviewCancel for {Str(download)}.");

            PushAnalytics("Canceled Incoming", "Download");

            download.Action = DownloadAction.Cancel;

            // The file may be removed already by the host browser. We don't need to delete it.
            // When we specify download directory when we start downloading a file without showing the dialog
            // we always have this behaviour, so it seems that file will be deleted in all cases no business logic
            // is required on our side. Just confims this fact.
            // In this case it is safe to delete, it won't throw exception even if a file is removed already. 
            // DeleteFileSafe was introduced specially for this, so we don't want add special condition.
            this.RequestDownloadCancellation(download);

            // The temp file only needs deleting once the browser has finished writing it. Before
            // that, cancelling the download is enough.
            if(download.Status == DownloadStatus.Complete)
            {
                Log.Info($"Deleting temp file for {Str(download)}. Temp path: '{download.TempPath}'.");
                _fileSystem.DeleteFileSafe(download.TempPath);
            }

            Log.Info($"Handled PreviewCancel for {Str(download)}.");
        }

        /// <summary>
        /// User inside the preview element selected 'Open'.
        /// </summary>
        private void PreviewOpen(DownloadInfo download)
        {
            Log.Info($"Received PreviewOpen for {Str(download)}.");

            PushAnalytics("Opened Incoming", "Download");

            // assume both suggested file name and url path are unknown - generate new name
            download.Action = DownloadAction.Open;
            // Open ignores any path the user could give. The file goes to the session temp folder
            // under a free name.
            download.TargetPath = MakeTargetFilePath(download);

            // The status moves to InProgress before TryComplete, so a still-running download
            // waits. One that is already complete is moved and opened right away.
            AcknowledgeInProgress(download);
            TryComplete(download);

            Log.Info($"Handled PreviewOpen for {Str(download)}.");
        }

        /// <summary>
        /// User inside the preview element selected 'Save'.
        /// </summary>
        private void PreviewSave(DownloadInfo download, string filePath)
        {
            Log.Info($"Received PreviewSave for {Str(download)}.");

            PushAnalytics("Saved Incoming", "Download");

            download.Action = DownloadAction.Save;
            download.TargetPath = filePath;

            AcknowledgeInProgress(download);
            TryComplete(download);

            Log.Info($"Handled PreviewSave for {Str(download)}.");
        }

        /// <summary>
        /// User selected 'Save All'.
        /// </summary>
        private void PreviewSaveAll(IEnumerable<DownloadInfo> downloads, string folderPath)
        {
            // A group download is assigned a new id each time the user presses Save All.
            int groupId = Guid.NewGuid().GetHashCode();

            Log.Info($"Received PreviewSaveAll. Assigned group Id {groupId}");
            PushAnalytics("Saved All Incoming", "Downloads");

            // The status record must exist before any member can complete. Otherwise
            // TryCompleteGroup logs an error and skips the group.
            _downloadGroupStatus[groupId] = DownloadStatus.InProgress;

            foreach (DownloadInfo download in downloads)
            {
                Log.Info($"Handling PreviewSaveAll for group {groupId}, {Str(download)}.");
                download.GroupId = groupId;
                // Only the file name part is kept, so a suggested name cannot point outside the
                // chosen folder.
                download.TargetPath = Path.Combine(folderPath, GetFileNameOnly(download.SuggestedFileName));
                download.Action = DownloadAction.Save;

                AcknowledgeInProgress(download);
                TryComplete(download);
            }
            Log.Info($"Handled PreviewSaveAll for group {groupId}.");
        }

        /// <summary>
        /// About to start downloading the file. Can be incomplete still though.
        /// </summary>
        private void AcknowledgeInProgress(DownloadInfo download)
        {
            // Possible race condition with download canceled handler
            lock (download)
            {
                // Only Preview moves to InProgress. A download that is already Complete, Failed or
                // Cancelled keeps its status, so TryComplete acts on it.
                if (download.Status == DownloadStatus.Preview)
                {
                    download.Status = DownloadStatus.InProgress;
                }
            }
            _downloadDisplay.AddDownload(download);
            Log.Info($"Acknowledged in progress {Str(download)}.");
        }

        /// <summary>
        /// Cancel directly in the download manager (rather than the preview).
        /// </summary>
        private void CancelDownload(DownloadInfo download)
        {
            Log.Info($"Received CancelDownload for {Str(download)}.");

            PushAnalytics("Canceled In Progress", "Download");

            RequestDownloadCancellation(download);
            if(download.Status == DownloadStatus.Complete)
            {
                // The temp file is deleted only when it is fully written. It is deleted before the
                // status is overwritten with Cancelled.
                _fileSystem.DeleteFileSafe(download.TempPath);
            }
            download.Status = DownloadStatus.Cancelled;

            if(download.GroupId != null)
            {
                // Cancelling a member may be what lets its group finish.
                TryCompleteGroup(download.GroupId.Value);
            }

            Log.Info($"Handled CancelDownload for {Str(download)}.");
        }

        /// <summary>
        /// Remove the download from the history.
        /// </summary>
        private void RemoveFromHistory(DownloadInfo download)
        {
            Log.Info($"Removing from history {Str(download)}.");

            PushAnalytics("Removed", "Download");
            // The removed entry is written back into download, and that is what gets passed to the
            // display. If the key was already gone, null is passed.
            _downloads.TryRemove(download.Key, out download);
            _downloadDisplay.RemoveDownload(download);
        }

        /// <summary>
        /// Clear the download manager history.
        /// </summary>
        private void ClearDownloadHistory()
        {
            Log.Info("Clearing download history");
            PushAnalytics("Cleared Download History", "Downloads");
            _downloadDisplay.ClearDownloadHistory();
        }

        /// <summary>
        /// Delete the file from disk.
        /// </summary>
        private void DeleteFile(DownloadInfo download)
        {
            Log.Info($"Deleting from filesystem {Str(download)}. Target path: '{download.TargetPath}'");

            PushAnalytics("Deleted", "File");

            _fileSystem.DeleteFileSafe(download.TargetPath);
            // we cannot just remove the download from the list because the Open button could be clicked after
            // that, so we mark the status to be able to show the appropriate message here
            download.Status = DownloadStatus.Deleted;
            _downloadDisplay.RemoveDownload(download);

            Log.Info($"Deleted {Str(download)}. Target path: '{download.TargetPath}'");
        }

        private void OpenFileCallback(DownloadInfo download)
        {
            PushAnalytics("Opened Completed", "File");

            OpenFile(download);
        }

        private void ShowFileCallback(DownloadInfo download)
        {
            PushAnalytics("Showed In Folder", "File");

            ShowFile(download);
        }

        #endregion

        #region Actions

        /// <summary>
        /// Call the browser host to cancel the download.
        /// </summary>
        private void RequestDownloadCancellation(DownloadInfo download)
        {
            Log.Info($"Requesting cancellation for {Str(download)}.");

            IWebBrowserHost browserHost = _webBrowserHostCache.GetBrowserHostByBrowserId(download.BrowserId);

            if (browserHost == null)
            {
                Log.Error($"Failed to cancel download {download.DownloadId} in browser {download.BrowserId} because corresponding browser host was not found.");
                return;
            }
            // Cancellation is only asked for here. The browser reports the result later through
            // DownloadCanceled.
            browserHost.CancelDownload(download.BrowserId, download.DownloadId);

            Log.Info($"Requested cancellation for {Str(download)}.");
        }

        /// <summary>
        /// Show file in folder.
        /// </summary>
        private void ShowFile(DownloadInfo download)
        {
            Log.Info($"Showing in folder {Str(download)}. Target path: '{download.TargetPath}'");
            try
            {
                // A missing file is marked Deleted and not shown. Explorer is not asked to open a
                // location that is gone.
                if (!File.Exists(download.TargetPath))
                {
                    download.Status = DownloadStatus.Deleted;
                    Log.Warn($"File not found - '{download.TargetPath}'");
                    return;
                }

                _nonExecutableFileOpener.ShowFileInExplorer(download.TargetPath);
            }
            catch (Exception fileLocationOpenningException)
            {
                Log.Error("Failed to show file in folder", fileLocationOpenningException);

                // If Explorer cannot select the file, the containing folder is opened instead.
                ShowFileLocation(download);
            }
        }

        /// <summary>
        /// Open file in the corresponding process.
        /// </summary>
        private void OpenFile(DownloadInfo download)
        {
            Log.Info($"Opening {Str(download)}. Target path: '{download.TargetPath}'");

            if (!File.Exists(download.TargetPath))
            {
                download.Status = DownloadStatus.Deleted;
                Log.Warn($"File not found, {Str(download)}. Target path: '{download.TargetPath}'");
                return;
            }

            // wrap it in LogAndIgnoreExceptions, because the error does not concern the download manager, i.e.
            // if the file does exist, but we do not have an app to open it, it is not our problem cause the download
            // has succeeded
            TaskHelper.LogAndIgnoreExceptions(
                TaskHelper.ScheduleOnThreadPool(() => _nonExecutableFileOpener.OpenFile(download.TargetPath), default(CancellationToken)),
                Log,
                $"Failed to open file, {Str(download)}. Target path: '{download.TargetPath}'")
            .ContinueWith((task, o) =>
            {
                // The check is on the status of the logged task. If that task comes back faulted,
                // the fallback is to show the file in its folder.
                if(task.Status == TaskStatus.Faulted)
                {
                    // open file failed - try at least navigating to it within the explorer
                    this.ShowFile(download);
                }
            }, null);
        }

        /// <summary>
        /// Show where the file was downloaded.
        /// </summary>
        /// <param name="download"></param>
        private void ShowFileLocation(DownloadInfo download)
        {
            try
            {
                Log.Info($"Showing in folder {Str(download)}. Target path: '{download.TargetPath}'");
                string fileDirectory = _pathService.GetDirectoryName(download.TargetPath);

                Log.InfoFormat("Open folder instead - '{0}'", fileDirectory);

                _nonExecutableFileOpener.OpenDirectory(fileDirectory);
            }
            catch (Exception folderOpenningerror)
            {
                Log.Error("Failed to open folder", folderOpenningerror);
            }
        }

        private void MoveFileToDestination(DownloadInfo download)
        {
            try
            {
                Log.Info($"Moving to destination {Str(download)}. ID: {download.DownloadId}");
                // download is a member here, whereas we need a copy of Target path filled on
                // current stack frame, because it could be lock free flow and another thread may change it
                string tempFilePath = download.TempPath;
                string targetFilePath;
                // Save All items get a numbered name if the file exists, because several items may
                // share a suggested name. Example: "a.txt" becomes "a (1).txt".
                if (download.GroupId != null)
                {
                    // assume the file already exists - generate new name
                    // actually, if 2 downloads have started with same file name,
                    // only second one will cause suggested name be already existed
                    targetFilePath = GetVersionedFileName(download.TargetPath);
                    download.TargetPath = targetFilePath;
                }
                else
                {
                    // for single download if the file exists already, overwrite it
                    // not create new name
                    targetFilePath = download.TargetPath;
                }
                // Passing true overwrites the target, so a single Save replaces an existing file
                // of the same name.
                _fileSystem.MoveFile(tempFilePath, targetFilePath, true);
            }
            catch( Exception ex )
            {
                // A failed move marks the download Failed. Group completion then counts it as not
                // completed.
                download.Status = DownloadStatus.Failed;
                Log.Error($"Couldn't move to destination {Str(download)}." +
                          $"Temp path: '{download.TempPath}'." +
                          $"Target path: '{download.TargetPath}'" +
                          $"Error: {ex}");
            }
        }

        /// <summary>
        /// Update the download size with the actual size of the downloaded file.
        /// </summary>
        private void UpdateFileSize(DownloadInfo download)
        {
            try
            {
                Log.Info($"Updating display file size with the actual value for {Str(download)}. Target path: '{download.TargetPath}");
                var tempTargetInfo = new FileInfo(download.TempPath);
                if (!tempTargetInfo.Exists)
                {
                    tempTargetInfo = new FileInfo(download.TargetPath);
                }
                if(!tempTargetInfo.Exists)
                {
                    return;
                }
                    
                download.TotalBytes = tempTargetInfo.Length;
            }
            catch (Exception ex)
            {
                Log.Error($"Couldn't update file size for download '{download.DownloadId}'. Browser Id:{{download.BrowserId}}. ID: {{download.DownloadId}}. Target path: '{{download.TargetPath}}\r\n" +
                          $"Error: {ex}");
            }
        }
        #endregion

        #region Utilities

        /// <summary>
        /// Get a randomised file path.
        /// </summary>
        private string GetTempFilePath()
        {
            return Path.Combine(_toolbarDirectoriesProvider.RootTempDirectory, System.IO.Path.GetRandomFileName());
        }

        private string MakeTargetFilePath(DownloadInfo download)
        {
            // Files chosen with Open are kept in a per-session folder under a random name. That
            // folder is created here on first use.
            if(!_fileSystem.DirectoryExists(_sessionDownloadTempDirPath))
            {
                _fileSystem.CreateDirectory(_sessionDownloadTempDirPath);
            }

            string fileName = GetFileNameOnly(download.SuggestedFileName);
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = GetFileNameOnly(GetUriFilename(download.DownloadUri));
            }
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = "data";
            }
            fileName = GetVersionedFileName(fileName, _sessionDownloadTempDirPath);
            return fileName;
        }

        /// <summary>
        /// Reduce a name to its file name part, without any directory or drive.
        /// </summary>
        private static string GetFileNameOnly(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return fileName;
            }
            string name = Path.GetFileName(fileName);
            // "." and ".." would point at a directory and not a file, so they are treated as no
            // name. The caller then falls back to the URI name or "data".
            return name == "." || name == ".." ? string.Empty : name;
        }

        private string GetUriFilename(string uriString)
        {
            if (!Uri.TryCreate(uriString, UriKind.RelativeOrAbsolute, out Uri uri))
            {
                Log.WarnFormat("Cannot form file name from url: {0}", uriString.TruncateLongString(256));
                return "data";
            }
            // The last path segment is used. For a URI ending in "/" this is "/" itself, which
            // GetFileNameOnly reduces to an empty name.
            return uri.Segments.Last();
        }

        private string GetVersionedFileName(string suggestedFileName, string targetFolder)
        {
            string fileName = suggestedFileName;
            string path = Path.Combine(targetFolder, fileName);

            string pureFileName = Path.GetFileNameWithoutExtension(fileName);

            string pureFiletargetFolder = Path.Combine(targetFolder, pureFileName);

            string fileExtension = Path.GetExtension(fileName);

            int indexOfFileWithThisName = 0;
            int maxNumberOfVersionedFilesTestedForFileExistance = 10000;
            // The cap of 10000 stops the loop from running forever. Once the cap is reached the
            // last candidate path is returned even though it exists, so that file gets
            // overwritten.
            while (_fileSystem.FileExists(path) && indexOfFileWithThisName < maxNumberOfVersionedFilesTestedForFileExistance)
            {
                // The base name keeps the folder in front of it. Example: folder "D", name "x.zip"
                // gives "D\x (1).zip", then "D\x (2).zip", and so on.
                path = $"{pureFiletargetFolder} ({++indexOfFileWithThisName}){fileExtension}";
            }

            if (indexOfFileWithThisName == maxNumberOfVersionedFilesTestedForFileExistance)
                Log.Warn($"Could not generate a new name for file '{suggestedFileName}' in '{targetFolder}'" +
                    $" because files from '{suggestedFileName}'" +
                    $" through to '{pureFileName} ({indexOfFileWithThisName}){fileExtension}' already exist at the target location" +
                    $". File '{path}' will be overwritten."
                    );

            return path;
        }

        private string GetVersionedFileName(string path)
        {
            string pureFileName = Path.GetFileNameWithoutExtension(path);
            string fileExtension = Path.GetExtension(path);
            string directory = Path.GetDirectoryName(path);

            int i = 0;
            int maxFilesTested = 10000;
            // This has the same cap as the overload above, but no warning is logged when the cap
            // is reached.
            while (_fileSystem.FileExists(path) && i < maxFilesTested)
            {
                path = Path.Combine(directory, $"{pureFileName} ({++i}){fileExtension}");
            }

            return path;
        }

        private void TryComplete(DownloadInfo download)
        {
            Log.Info($"Attempting to complete {Str(download)}.");

            // Action stays None until the user picks Open, Save or Save All. A download that has
            // finished but has no action yet stays in the temp file. The later user callback calls
            // TryComplete again and finishes the job.
            if(download.Action == DownloadAction.None)
            {
                Log.Info($"Download is finished before the user has made their choice, waiting on the user. {Str(download)}. Status {download.Status}.");
                // Download is finished, but the user hasn't made the choice yet how to handle it, cannot complete yet
                return;
            }

            switch (download.Status)
            {
                // The user has chosen, but the bytes are still arriving. DownloadComplete will
                // call TryComplete again once the data is in.
                case DownloadStatus.Preview:
                case DownloadStatus.InProgress:
                    break;
                
                case DownloadStatus.Complete:
                    Log.Info($"Completing {Str(download)}. Download Status is {download.Status}");
                    // The size is read before the move. It tries the temp path first and then the
                    // target path, so it works on either side of the move.
                    UpdateFileSize(download);
                    MoveFileToDestination(download);
                    if (download.GroupId != null)
                    {
                        TryCompleteGroup(download.GroupId.Value);
                    }
                    else
                    {
                        CompleteSingle(download);
                    }
                    break;

                // A failed or cancelled member still counts toward its group. Re-checking here
                // lets the group finish when this was the last one outstanding.
                case DownloadStatus.Failed:
                case DownloadStatus.Cancelled:
                case DownloadStatus.Deleted:
                    if(download.GroupId != null)
                    {
                        TryCompleteGroup(download.GroupId.Value);
                    }
                    break;
                default:
                    // This fires for any status value not listed above, so a new enum member must
                    // be added to this switch.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void CompleteSingle(DownloadInfo download)
        {
            switch(download.Action)
            {
                case DownloadAction.Save:
                    ShowFile(download);
                    break;
                case DownloadAction.Open:
                    OpenFile(download);
                    break;
            }
        }

        private void TryCompleteGroup(int groupId)
        {
            // completion of a group is atomic
            Log.Info($"Attempting to complete group {groupId}.");

            // A snapshot is taken so the status checks below see one consistent list. Entries
            // removed from history are no longer counted as group members.
            var downloadsInGroup = _downloads.Values.Where(d => d.GroupId == groupId).ToList();
            // This relies on the order of the DownloadStatus enum: every value below Complete
            // counts as still active. Reordering that enum changes when a group is treated as
            // finished.
            if(downloadsInGroup.Any(d => d.Status < DownloadStatus.Complete))
            {
                // group not finished yet
                Log.Info($"There are still active downloads in group {groupId}.");
                return;
            }
            var completedDownloadsInGroup = downloadsInGroup.Where(d => d.Status == DownloadStatus.Complete).ToList();
            // A group where everything failed or was cancelled is never marked Complete. It is
            // simply left as it is.
            if (!completedDownloadsInGroup.Any())
            {
                // group has finished, but there aren't any actually completed items
                Log.Info($"No downloads in group {groupId} have completed successfully.");
                return;
            }

            // The lock makes the check-then-set on the group status a single step. Two downloads
            // finishing at the same time therefore open the folder only once for the group.
            lock (_downloadGroupStatus)
            {
                DownloadStatus status;
                if (!_downloadGroupStatus.TryGetValue(groupId, out status))
                {
                    Log.Error($"Couldn't complete download group '{groupId}' as corresponding status record is not found.");
                    return;
                }
                if (status == DownloadStatus.Complete)
                {
                    Log.Info($"Group {groupId} has been already completed.");
                    // group has been completed already
                    return;
                }
                // complete group
                ShowFileLocation(completedDownloadsInGroup.First());
                _downloadGroupStatus[groupId] = DownloadStatus.Complete;
            }

            Log.Info($"Completed group {groupId}.");
        }
        #endregion

        #region Accessors

        /// <summary>
        /// Create an entry in the downloads list.
        /// </summary>
        private DownloadInfo AddDownload(int browserId, uint downloadId, DownloadInfoDto downloadInfoDto)
        {
            var key = GetKey(browserId, downloadId);
            var download = new DownloadInfo(key, browserId, downloadId, downloadInfoDto);
            download.TempPath = GetTempFilePath();
            // If the key exists, the old entry stays in the dictionary. The new object is still
            // returned, with its own temp path, and it is not the stored one.
            _downloads.AddOrUpdate(key, download, (k, d) => d);
            return download;
        }

        private ulong GetKey(int browserId, uint downloadId)
        {
            // Browser id fills the high 32 bits and download id the low 32, so each pair maps to
            // its own key. For example, browser 1 with download 5 gives 0x0000000100000005. A
            // negative browser id is sign-extended by the cast, so its high bits end up all ones.
            return ((ulong)browserId << 32) + downloadId;
        }

        private DownloadInfo GetDownloadInfo(int browserId, uint downloadId)
        {
            var key = GetKey(browserId, downloadId);
            DownloadInfo download;
            _downloads.TryGetValue(key, out download);
            return download;
        }

        #endregion

        private void ShowDownloadsWindow() => _singleInstanceWindowService.Show(_downloadsViewModel, "Downloads");

        /// <summary>
        /// Short description of a download for the log.
        /// </summary>
        private string Str(DownloadInfo download)
        {
            return $"Download {download.Key}. Browser Id:{download.BrowserId}. ID: {download.DownloadId}";
        }

        /// <summary>
        /// Push an analytics message signalling a downloads feature action was performed.
        /// </summary>
        private void PushAnalytics(string action, string @object, string context = null, string subject = null, string refId = null)
        {
            this._autopushAnalyticServiceClient.EnqueueEventPublish(
                    FeatureUsageEvent.Create(FeatureCategories.Downloads, action, @object, context, subject, refId)
                );
        }
    }
}
