/*
 * Downloads files through IDownloadServiceClient into a uniquely named temp file beside the
 * target, and copies it over the target only when the status is Ok. Unless forced, the target's
 * current creation time is sent as a not-modified-since condition. After a successful copy, the
 * target's creation time is set to the server's last-modified time, so the next unforced call can
 * skip unchanged files. The batch overload splits overall progress into one sub-progress per file
 * and runs up to six downloads at once. Every path through the single-file download schedules
 * removal of the temp file.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.DownloadService;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model.Progress;

namespace BrariVan.Toolbar.Foundation.Model.Download
{
    internal sealed class FileDownloadService
    {
        private static readonly ILog Log = LogManager.GetLogger<FileDownloadService>();
        /// <summary>
        /// The two option sets differ only in the first constructor argument; each call picks one
        /// from its provideWebSsoToken flag.
        /// </summary>
        private static readonly DownloadOptions DefaultOptions = new DownloadOptions(false, DownloadType.ConcurrentOrSequential);
        private static readonly DownloadOptions ProvideWebSsoOptions = new DownloadOptions(true, DownloadType.ConcurrentOrSequential);

        private readonly IDownloadServiceClient _fileDownloadServiceClient;
        private readonly ISubProgressProvider _subProgressProvider;

        private readonly IFileSystem _fileSystem;

        public FileDownloadService(IDownloadServiceClient fileDownloadServiceClient, ISubProgressProvider subProgressProvider, IFileSystem fileSystem)
        {
            _fileDownloadServiceClient = fileDownloadServiceClient;
            _subProgressProvider = subProgressProvider;
            _fileSystem = fileSystem;
        }

        public async Task<IDownloadResult> DownloadAsync(
            FileDownloadInfo fileDownloadInfo,
            CancellationToken cancellationToken,
            IProgress<int> progressPercentage = null,
            bool provideWebSsoToken = false,
            bool force = false)
        {
            return await TaskHelper.RunOnThreadPool(async () =>
            {
                Argument.RequireNotNull(fileDownloadInfo, nameof(fileDownloadInfo));

                string targetFileDirectory = Path.GetDirectoryName(fileDownloadInfo.TargetFilePath);
                // A fresh GUID name lets concurrent downloads into the same directory coexist,
                // since FileMode.CreateNew below fails if the file already exists.
                string tempFile = $"{Guid.NewGuid()}.tmp";
                string downloadPath = Path.Combine(targetFileDirectory, tempFile);
                // Captured before the download starts; it becomes the stored creation time when
                // the server reports no last-modified date.
                DateTime utcNow = DateTime.UtcNow;
                DateTimeOffset? creationTime;
                IDownloadResult result;
                try
                {
                    Log.InfoFormat("Starting file download: {0}, {1}={2}.", fileDownloadInfo, nameof(provideWebSsoToken), provideWebSsoToken);
                    cancellationToken.ThrowIfCancellationRequested();
                    progressPercentage.TryReportPercentage(0);
                    // A null value (always the case when force is true) means no not-modified
                    // condition is sent, so the content is fetched in full.
                    creationTime = force ? null : _fileSystem.GetFileCreationTimeUtc(fileDownloadInfo.TargetFilePath);
                    _fileSystem.CreateDirectory(targetFileDirectory);
                    Log.DebugFormat("Downloading file {0} on disk to {1} if it's not modified since {2}.", Path.GetFileName(fileDownloadInfo.TargetFilePath), downloadPath, creationTime);

                    // FileShare.None locks the temp file while it is written; the using block
                    // closes it before CopyFile reads it.
                    using (var targetStream = new FileStream(downloadPath, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None, 4096))
                    {
                        var metadata = new DownloadContentMetadata(creationTime, fileDownloadInfo.Source.Length, fileDownloadInfo.Source.Hash);
                        var context = new DownloadContext(
                            fileDownloadInfo.Source.Uri,
                            targetStream,
                            progressPercentage,
                            metadata,
                            provideWebSsoToken ? ProvideWebSsoOptions : DefaultOptions);

                        result = await _fileDownloadServiceClient.DownloadAsync(context, cancellationToken);
                    }
                }
                catch (Exception ex)
                {
                    // On any failure the temp file is deleted in the background without waiting,
                    // and the exception is always rethrown; the cancellation check below only
                    // changes what is logged.
                    TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(() => _fileSystem.DeleteFileSafe(downloadPath), CancellationToken.None),
                        Log, "Failed to delete temporary files from download {0}", fileDownloadInfo.Source.Uri);

                    if (cancellationToken.IsCancellationRequested && ex is OperationCanceledException)
                    {
                        Log.InfoFormat("File download canceled {0}", fileDownloadInfo.Source.Uri);
                        throw;
                    }

                    Log.ErrorFormat("Cannot download file {0}: {1}", fileDownloadInfo.Source.Uri, ex.Message);
                    throw;
                }

                // Falls back to the start time when the result carries no LastModifiedDate, then
                // normalises to a UTC DateTime for SetFileCreationTimeUtc.
                var downloadTime = (result.Metadata.LastModifiedDate ?? utcNow).ToUniversalTime().DateTime;

                try
                {
                    // Any status other than Ok leaves the target file untouched. The result is
                    // still returned so the caller can inspect it.
                    if (result.Status == DownloadStatus.Ok)
                    {
                        Log.DebugFormat("Downloaded successfully {0} on disk to {1}", Path.GetFileName(fileDownloadInfo.TargetFilePath), downloadPath);
                        _fileSystem.CopyFile(sourceFileName: downloadPath, destinationFileName: fileDownloadInfo.TargetFilePath, overwrite: true);
                        // Stamping the server time here is what the next unforced call reads back
                        // as its not-modified condition.
                        _fileSystem.SetFileCreationTimeUtc(fileDownloadInfo.TargetFilePath, downloadTime);
                        Log.InfoFormat("File downloaded successfully: {0}.", fileDownloadInfo);
                    }
                    else if (result.Status == DownloadStatus.NotModified)
                    {
                        Log.InfoFormat("File is not changed since {0}: {1}.", creationTime, fileDownloadInfo);
                    }
                }
                finally
                {
                    // The temp file is copied, not moved, so it is removed here in every outcome,
                    // including NotModified and a failed copy.
                    TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(() => _fileSystem.DeleteFileSafe(downloadPath), CancellationToken.None)
                        .LogAndIgnoreExceptions(Log, "Failed to delete temporary files from download {0}", fileDownloadInfo.Source.Uri));
                }

                // Reached only when nothing above threw, so 100 is reported for Ok, NotModified
                // and any other returned status alike.
                progressPercentage.TryReportPercentage(100);
                return result;
            }, cancellationToken);
        }

        public async Task<IDownloadResult[]> DownloadAsync(
            FileDownloadInfo[] filesToDownload,
            CancellationToken cancellationToken,
            IProgress<int> totalProgress = null,
            bool provideWebSsoToken = false,
            bool force = false)
        {
            Argument.RequireNotNull(filesToDownload, nameof(filesToDownload));

            totalProgress.TryReportPercentage(0);
            return await TaskHelper.RunOnThreadPool(async () =>
            {
                // One sub-progress is created per file; Zip then pairs file i with sub-progress i.
                var subProgresses = _subProgressProvider.CreateSubProgresses(totalProgress, filesToDownload.Length);
                var filesToDownloadWithProgress = filesToDownload.Zip(subProgresses, (file, fileProgress) => new { file, fileProgress });
                var bag = new ConcurrentBag<IDownloadResult>();
                // At most 6 single-file downloads run concurrently, each reporting into its own
                // sub-progress and adding its result to the bag.
                await filesToDownloadWithProgress.ForEachAsync(
                    6,
                    async pair =>
                        bag.Add(await DownloadAsync(pair.file, cancellationToken, pair.fileProgress, provideWebSsoToken, force).ConfigureAwait(false)),
                    cancellationToken).ConfigureAwait(false);
                totalProgress.TryReportPercentage(100);
                // ConcurrentBag has no ordering guarantee, so the results need not be in the order
                // of filesToDownload.
                return bag.ToArray();
            }, cancellationToken);
        }
    }
}
