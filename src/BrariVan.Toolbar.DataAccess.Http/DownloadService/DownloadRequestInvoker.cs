/*
 * Sends download GET requests and limits how many responses may be open at the same time. A
 * semaphore slot is taken before each request and is held after the headers arrive. It is freed
 * only when the release callback given to the content factory runs, or at once if sending fails.
 * The HTTP client is built lazily on the first request and is then shared by all later requests.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.DownloadService;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.DataAccess.Http.DownloadService
{
    internal class DownloadRequestInvoker : IDownloadRequestInvoker
    {
        private static readonly ILog Log = LogManager.GetLogger<DownloadRequestInvoker>();

        /// <summary>
        /// This caps open responses and not just sends, because a slot stays taken until its
        /// response is disposed.
        /// </summary>
        private const int MaximumConcurrentDownloads = 3;

        private readonly Lazy<IHttpClientFacade> _httpClient;
        private readonly IDownloadContentFactory _downloadContentFactory;

        /// <summary>
        /// One semaphore per invoker instance is shared across all concurrent ExecuteRequestAsync
        /// calls.
        /// </summary>
        private readonly SemaphoreSlim _downloadRequestProcessingSemaphore = new SemaphoreSlim(MaximumConcurrentDownloads);

        public DownloadRequestInvoker(IHttpClientFactory httpClientFactory, IDownloadContentFactory downloadContentFactory, IToolbarContext toolbarContext)
        {
            Argument.RequireNotNull(downloadContentFactory, "downloadContentFactory");
            Argument.RequireNotNull(httpClientFactory, "httpClientFactory");
            Argument.RequireNotNull(toolbarContext, "toolbarContext");

            // With Lazy's default thread-safety mode, concurrent first requests still create only
            // one client: keep-alive, one-minute timeout, retry enabled.
            _httpClient = new Lazy<IHttpClientFacade>(() => httpClientFactory.Create(RequestOption.EnableKeepAlive, RequestOption.TimeoutIs1Min, RequestOption.EnableRetry, true));
            _downloadContentFactory = downloadContentFactory;
        }

        public async Task<IDownloadResponse> ExecuteRequestAsync(DownloadRequestArgs downloadRequestArgs, CancellationToken cancellationToken)
        {
            Log.TraceFormat("Waiting for semaphore to send download request: {0}.", downloadRequestArgs);

            IGetResponse responseMessage = null;
            // The wait sits outside the try because a cancelled wait never acquires a slot, so
            // there is nothing to release.
            await _downloadRequestProcessingSemaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                Log.TraceFormat("Sending download request: {0}.", downloadRequestArgs);

                // Cancellation is checked again after the slot is acquired. This throw happens
                // inside the try, so the catch frees the slot.
                cancellationToken.ThrowIfCancellationRequested();
                // ResponseHeadersRead completes once the headers arrive, leaving the body to be
                // streamed by the created content.
                responseMessage = await _httpClient.Value.GetAsync(downloadRequestArgs.Uri, HttpCompletionOption.ResponseHeadersRead, headers =>
                                                                                                                                      {
                                                                                                                                          headers.IfModifiedSince = downloadRequestArgs.IfModifiedSince;
                                                                                                                                          // A Range header is added only when at least one
                                                                                                                                          // bound is set. For example, FromByte 100 with
                                                                                                                                          // ToByte null gives "bytes=100-".
                                                                                                                                          if ((downloadRequestArgs.FromByte != null) || (downloadRequestArgs.ToByte != null))
                                                                                                                                          {
                                                                                                                                              headers.Range = new RangeHeaderValue(downloadRequestArgs.FromByte, downloadRequestArgs.ToByte);
                                                                                                                                          }
                                                                                                                                      }, cancellationToken)
                                                 .ConfigureAwait(false);

                // On success the slot stays held. The returned content owns the response and frees
                // the slot through this callback.
                return _downloadContentFactory.Create(responseMessage, () => DisposeResponseMessage(responseMessage, _downloadRequestProcessingSemaphore));
            }
            catch (Exception)
            {
                // responseMessage is still null if GetAsync threw; DisposeResponseMessage skips
                // disposal then but still releases the slot.
                DisposeResponseMessage(responseMessage, _downloadRequestProcessingSemaphore);
                throw;
            }
        }

        /// <summary>
        /// Every acquired slot is released through here, either by the content callback on success
        /// or by the catch block on failure.
        /// </summary>
        private void DisposeResponseMessage(IGetResponse responseMessage, SemaphoreSlim semaphoreToRelease)
        {
            if (responseMessage != null)
            {
                responseMessage.Dispose();
            }

            semaphoreToRelease.Release();
        }
    }
}
