/*
 * Implements IFileDownloadService by forwarding each call unchanged to FileDownloadService. After
 * a download finishes, it passes the result's measured bandwidth in KB/s to
 * IToolbarStatisticsRecorder, but only when the result has a value. Results are returned as the
 * inner service produced them.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.DownloadService;

namespace BrariVan.Toolbar.Foundation.Model.Download
{
    internal class RecordDownloadStatisticsDecorator : IFileDownloadService
    {
        private readonly FileDownloadService _inner;
        private readonly IToolbarStatisticsRecorder _toolbarStatistics;

        public RecordDownloadStatisticsDecorator(FileDownloadService inner, IToolbarStatisticsRecorder toolbarStatistics)
        {
            _inner = inner;
            _toolbarStatistics = toolbarStatistics;
        }

        public Task<IDownloadResult> DownloadAsync(
            FileDownloadInfo fileDownloadInfo,
            CancellationToken cancellationToken,
            IProgress<int> progressPercentage = null,
            bool provideWebSsoToken = false,
            bool force = false)
        {
            // If the inner download faults or is cancelled, GetResult rethrows its own exception.
            // If the token is cancelled before the continuation runs, the returned task is
            // cancelled and the result is dropped.
            return _inner.DownloadAsync(fileDownloadInfo, cancellationToken, progressPercentage, provideWebSsoToken, force)
                .ContinueWith(t =>
                {
                    var result = t.GetAwaiter().GetResult();
                    if (result.Statistics.BandwidthKBytesPerSecond.HasValue)
                    {
                        _toolbarStatistics.AddBandwidthMeasure(result.Statistics.BandwidthKBytesPerSecond.Value);
                    }
                    return result;
                }, cancellationToken);
        }

        public async Task<IDownloadResult[]> DownloadAsync(
            FileDownloadInfo[] filesToDownload,
            CancellationToken cancellationToken,
            IProgress<int> totalProgress,
            bool provideWebSsoToken = false,
            bool force = false)
        {
            // Same continuation as the single-file overload, recording one bandwidth measure per
            // result that has one. It shares the same token, so a cancellation after the downloads
            // finish but before the continuation runs cancels the returned task, and no measures
            // are recorded.
            return await _inner.DownloadAsync(filesToDownload, cancellationToken, totalProgress, provideWebSsoToken, force)
                .ContinueWith(t =>
                {
                    var results = t.GetAwaiter().GetResult();
                    foreach (var result in results)
                    {
                        if (result.Statistics.BandwidthKBytesPerSecond.HasValue)
                        {
                            _toolbarStatistics.AddBandwidthMeasure(result.Statistics.BandwidthKBytesPerSecond.Value);
                        }
                    }
                    return results;
                }, cancellationToken);
        }
    }
}
