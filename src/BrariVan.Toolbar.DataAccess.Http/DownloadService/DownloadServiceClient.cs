/*
 * Builds request arguments from the context and awaits the invoker's response. On a not-modified
 * answer it returns NotModified at once. Otherwise it streams the body into the target, flushes
 * it, and optionally hash-checks the bytes written. It then returns Ok with the byte count, start
 * time and elapsed time. The target position before writing is remembered, so the hash check
 * covers exactly the bytes this call added.
 */
namespace BrariVan.Toolbar.DataAccess.Http.DownloadService
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using System.Threading.Tasks;
    using global::Common.Logging;
    using BrariVan.Toolbar.DataAccess.DownloadService;
    using BrariVan.Toolbar.Foundation;

    /// <summary>
    /// Downloads a context's source into its target stream through the request invoker: a GET
    /// with the context's If-Modified-Since; a not-modified answer writes nothing. The copy
    /// reports percentages when the length is known, and the written content is checked against
    /// the context's hash when one is given.
    /// </summary>
    internal class DownloadServiceClient : IDownloadServiceClient
    {
        private static readonly ILog Log = LogManager.GetLogger<DownloadServiceClient>();
        /// <summary>
        /// 80 KB per read; one buffer is allocated per download and reused for every chunk.
        /// </summary>
        private const int BufferSize = 81920;

        private readonly IDownloadRequestInvoker _downloadRequestInvoker;
        private readonly IContentHashChecker _contentHashChecker;

        public DownloadServiceClient(IDownloadRequestInvoker downloadRequestInvoker, IContentHashChecker contentHashChecker)
        {
            Argument.RequireNotNull(downloadRequestInvoker, nameof(downloadRequestInvoker));
            Argument.RequireNotNull(contentHashChecker, nameof(contentHashChecker));

            _downloadRequestInvoker = downloadRequestInvoker;
            _contentHashChecker = contentHashChecker;
        }

        public async Task<IDownloadResult> DownloadAsync(DownloadContext downloadContext, CancellationToken cancellationToken)
        {
            Argument.RequireNotNull(downloadContext, nameof(downloadContext));

            var requestArgs = new DownloadRequestArgs
            {
                Uri = downloadContext.SourceUri,
                ProvideWebSsoCookie = downloadContext.Options.ProvideWebSsoToken,
                IfModifiedSince = downloadContext.ContentMetadata.IfModifiedSinceDate
            };
            // Taken before the request is sent, so the statistics cover the round trip as well as
            // the copy.
            var startTime = DateTimeOffset.UtcNow;
            var stopwatch = Stopwatch.StartNew();

            using (var response = await _downloadRequestInvoker.ExecuteRequestAsync(requestArgs, cancellationToken).ConfigureAwait(false))
            {
                if (response.IsNotModified)
                {
                    Log.DebugFormat("Not modified: {0}", downloadContext);
                    return new DownloadResult(DownloadStatus.NotModified, response);
                }

                var target = downloadContext.TargetStream;
                // Where this download's bytes begin; 0 for a non-seekable target. A hash check
                // needs a seekable target, since it reads and sets Position.
                var targetStart = target.CanSeek ? target.Position : 0;
                // The response's length takes precedence over the metadata's; null or zero from
                // both turns progress reporting off.
                var length = response.Length ?? downloadContext.ContentMetadata.Length;
                long written = 0;
                using (var content = await response.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false))
                {
                    var buffer = new byte[BufferSize];
                    int read;
                    while ((read = await content.ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false)) > 0)
                    {
                        await target.WriteAsync(buffer, 0, read, cancellationToken).ConfigureAwait(false);
                        written += read;
                        if (length > 0)
                        {
                            // Percent of the expected length, capped at 100 when more bytes arrive
                            // than expected: 50 of 200 bytes reports 25, and 250 of 200 reports
                            // 100.
                            downloadContext.Progress?.Report((int)Math.Min(100, written * 100 / length.Value));
                        }
                    }
                }

                await target.FlushAsync(cancellationToken).ConfigureAwait(false);
                // Stopped after the flush but before the hash check, so Elapsed excludes
                // verification.
                stopwatch.Stop();

                if (downloadContext.ContentMetadata.Hash != null)
                {
                    var end = target.Position;
                    // Rewinds to the start of this call's bytes for the checker. It then returns
                    // to the end, so the caller finds the stream positioned after the written
                    // content.
                    target.Position = targetStart;
                    _contentHashChecker.EnsureContentHash(target, downloadContext.ContentMetadata.Hash);
                    target.Position = end;
                }

                Log.DebugFormat("Downloaded {0} bytes: {1}", written, downloadContext);
                return new DownloadResult(DownloadStatus.Ok, response, new DownloadStatistics(written, startTime, stopwatch.Elapsed));
            }
        }
    }
}
