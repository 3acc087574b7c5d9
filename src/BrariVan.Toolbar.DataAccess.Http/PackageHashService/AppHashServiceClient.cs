/*
 * Fetches per-file content hashes for an app package from an HTTP checksums endpoint and maps the
 * JSON reply into domain hash objects. A lazily created HTTP client sends the GET without
 * keep-alive, with a 10 second timeout and with its own retries disabled. Retry and logging come
 * instead from a Polly policy wrapped around each attempt. A 404, a null reply, or a failure left
 * after the policy gives up all yield null instead of an exception, so callers must handle a null
 * result.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.DownloadService;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.DataAccess.Http.Utils;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Serialization;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Polly;

namespace BrariVan.Toolbar.DataAccess.Http.PackageHashService
{
    [ManualRegistration]
    internal class AppHashServiceClient : IAppHashServiceClient
    {
        private readonly IToolbarContext _toolbarContext;
        private readonly IJsonSerializer _jsonSerializer;
        private static readonly ILog Log = LogManager.GetLogger<AppHashServiceClient>();
        /// <summary>
        /// Created on first use, so constructing this client doesn't call the factory.
        /// </summary>
        private readonly Lazy<IHttpClientFacade> _httpClient;

        public AppHashServiceClient(IHttpClientFactory httpClientFactory, IToolbarContext toolbarContext, IJsonSerializer jsonSerializer)
        {
            _toolbarContext = toolbarContext;
            _jsonSerializer = jsonSerializer;
            _httpClient = new Lazy<IHttpClientFacade>(() => httpClientFactory.Create(RequestOption.DisableKeepAlive, RequestOption.TimeoutIs10Sec, RequestOption.DisableRetry));
        }

        /// <summary>
        /// The three arguments become path segments, e.g. appKey "abc", location "win", version
        /// "1.2" gives /tbws/api/download/checksums/abc/win/1.2; no extra headers are set.
        /// </summary>
        public async Task<IPackageHashDto> GetAppHash(string appKey, string location, string version)
        {
            return await HandleResponseAsync(() => _httpClient.Value.GetAsync(ChecksumEndpointPathBuilder(appKey, location, version), HttpCompletionOption.ResponseContentRead, headers => { }, CancellationToken.None)).ConfigureAwait(false);
        }

        private async Task<IPackageHashDto> HandleResponseAsync(Func<Task<IGetResponse>> getResponse)
        {
            // ExecuteAndCaptureAsync returns the outcome with FinalException set instead of
            // throwing once the policy stops retrying.
            var response = await Policy
                                .Handle<Exception>()
                                .RetryAndLogAsync(Log)
                                .ExecuteAndCaptureAsync(async () =>
                                {
                                    var responseMsg = await getResponse().ConfigureAwait(false);
                                    // A 404 counts as a definite answer: returning null ends the
                                    // attempt without a retry.
                                    if (responseMsg.StatusCode == HttpStatusCode.NotFound)
                                    {
                                        Log.Warn("Cannot get application hash info, hash info not found");
                                        return null;
                                    }
                                    if (!responseMsg.IsSuccessStatusCode)
                                    {
                                        // Throwing hands other non-success codes to the policy,
                                        // which handles every Exception type.
                                        throw new HttpRequestException("Response contained status code " + responseMsg.StatusCode);
                                    }
                                    var jsonString = await responseMsg.ReadContentAsStringAsync().ConfigureAwait(false);
                                    return await _jsonSerializer.DeserializeAsync<PackageHashResponseDto>(jsonString).ConfigureAwait(false);
                                })
                                .ConfigureAwait(false);

            if (response.FinalException != null)
            {
                Log.Warn("Cannot get application hash info", response.FinalException);
                return null;
            } 
            // Reached on a 404, or when deserialization yields null.
            if (response.Result == null)
            {
                return null;
            }
            // Each response entry becomes a FileHashDto pairing its relative path with a
            // ContentHash built from the algorithm name and hash string.
            return new PackageHashDto(response.Result.FileHashs.Select(fh => new FileHashDto(fh.RelativePath, new ContentHash(fh.HashAlgorithm, fh.Hash))));
        }

        private Uri ChecksumEndpointPathBuilder(string appKey, string location, string version)
        {
            return new Uri($"/tbws/api/download/checksums/{appKey}/{location}/{version}", UriKind.Relative);
        }
    }
}
