/*
 * Fetches the toolbar update manifest from a location's toolbar server and maps the outcome of the
 * request to an IAutoUpdateResult rather than letting request errors escape. The public
 * TryGetToolbarUpdateInfo builds an HTTP client on each call, picks the generic or the
 * version-specific manifest path and hands off to a private overload. That overload runs the
 * request under a logging Polly retry policy and maps proxy failures, timeouts and other errors to
 * fixed results. When asked, it writes the raw manifest JSON to the safe-mode cache file, and
 * TryLoadingToolbarUpdateInfoFromLocalStorage reads that same file back when the server cannot be
 * reached.
 */
using System;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.AutoUpdateService;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.DataAccess.Http.Utils;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration.Locations;
using BrariVan.Toolbar.Foundation.FileCache;
using BrariVan.Toolbar.Foundation.Serialization;
using Common.Logging;
using Polly;

namespace BrariVan.Toolbar.DataAccess.Http.AutoUpdateService
{
    internal sealed class AutoUpdateServiceClient : IAutoUpdateServiceClient
    {
        /// <summary>
        /// This header is sent only when a non-empty initial user name is given; see the header
        /// callback below.
        /// </summary>
        private const string UserHeaderName = "X-User-Name";
        private const string FallbackManifestUrl = "/appmarket/tbws/toolbarversion.json";
        private const string ManifestUrl = "/appmarket/tbws/toolbarversion.manifest.json";
        private const string SpecificManifestUrlPattern = "/appmarket/tbws/toolbarversion.manifest.json?version={0}";
        private static readonly ILog Log = LogManager.GetLogger<AutoUpdateServiceClient>();
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IFileStorageFactory _fileStorageFactory;
        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        private readonly IJsonSerializer _jsonSerializer;
        private readonly IProxyConnectivityErrorChecker _proxyConnectivityErrorChecker;

        public AutoUpdateServiceClient(IHttpClientFactory httpClientFactory, IFileStorageFactory fileStorageFactory,
            IToolbarDirectoriesProvider toolbarDirectoriesProvider, IJsonSerializer jsonSerializer,
            IProxyConnectivityErrorChecker proxyConnectivityErrorChecker)
        {
            _httpClientFactory = httpClientFactory;
            _fileStorageFactory = fileStorageFactory;
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
            _jsonSerializer = jsonSerializer;
            _proxyConnectivityErrorChecker = proxyConnectivityErrorChecker;
        }

        public async Task<IAutoUpdateResult> TryGetToolbarUpdateInfo(ILocation location, bool saveToLocalStorage, string initialUserName, string specificVersion = null)
        {
            Argument.RequireNotNull(location, "location");

            // A new client is made on every call and bound to the location's server URI. It is
            // created with the DisableRetry option, so the retries in this class come from the
            // Polly policy in the private overload.
            var httpClient = _httpClientFactory.Create(location.ToolbarServerUri, RequestOption.EnableKeepAlive, RequestOption.TimeoutIs20Sec,
                RequestOption.DisableRetry, true, headers =>
                {
                    if (!string.IsNullOrEmpty(initialUserName))
                    {
                        headers.Add(UserHeaderName, initialUserName);
                    }
                });

            // A null, empty or whitespace-only version falls through to the generic manifest; for
            // example "5.2" gives "/appmarket/tbws/toolbarversion.manifest.json?version=5.2".
            if (!string.IsNullOrWhiteSpace(specificVersion))
            {
                var relativeUrl = string.Format(SpecificManifestUrlPattern, specificVersion);
                return await TryGetToolbarUpdateInfo(httpClient, relativeUrl, location, saveToLocalStorage);
            }

            return await TryGetToolbarUpdateInfo(httpClient, ManifestUrl, location, saveToLocalStorage);
        }

        /// <summary>
        /// Never throws: a proxy failure, whether found in a response or in an exception, gives
        /// ProxyError, a TimeoutException gives Timeout, and anything else is logged and gives
        /// OtherError.
        /// </summary>
        private async Task<IAutoUpdateResult> TryGetToolbarUpdateInfo(IHttpClientFacade httpClient, string relativeUrl, ILocation location, bool saveToLocalStorage)
        {
            try
            {
                var serviceUri = new Uri(relativeUrl, UriKind.Relative);
                // These locals are written inside the retried lambda and read after it, so they
                // carry the outcome of the last attempt out of the policy.
                string packageDetailsString = null;
                ToolbarAutoUpdateDetailsDto toolbarPackageDto = null;
                bool isProxyConnectivityErrorResponse = false;

                await Policy.Handle<Exception>().RetryAndLogAsync(Log).ExecuteAsync(async () =>
                {
                    var response = await httpClient.GetAsync(serviceUri).ConfigureAwait(false);
                    // A proxy error response is flagged rather than thrown, so the policy sees a
                    // normal completion and does not retry it; the DTO and the string stay null.
                    if (_proxyConnectivityErrorChecker.IsProxyConnectivityErrorResponse(response))
                    {
                        Log.WarnFormat("Proxy error happened while connecting to '{0}' location", location.Name);
                        isProxyConnectivityErrorResponse = true;
                    }
                    else
                    {
                        // A failing status check throws, which makes the policy retry the whole
                        // request; once the retries run out, the exception reaches the catch
                        // blocks below.
                        response.EnsureSuccessStatusCode();
                        packageDetailsString = await response.ReadContentAsStringAsync();
                        toolbarPackageDto = await _jsonSerializer.DeserializeAsync<ToolbarAutoUpdateDetailsDto>(packageDetailsString);
                    }
                });

                if (isProxyConnectivityErrorResponse)
                {
                    return AutoUpdateResult.ProxyError;
                }
                // The raw response text is cached, not a re-serialized DTO, so the file holds
                // exactly what the server sent.
                if (saveToLocalStorage)
                {
                    StorePackageInfoLocally(packageDetailsString);
                }

                return new AutoUpdateResult(toolbarPackageDto);
            }
            catch (TimeoutException ex)
            {
                Log.WarnFormat("Timeout happened while connecting to '{0}' location", ex, location.Name);
                return AutoUpdateResult.Timeout;
            }
            catch (Exception ex)
            {
                // Exceptions that escaped every retry are checked for proxy connectivity failures
                // before being treated as a generic error.
                if (_proxyConnectivityErrorChecker.IsProxyConnectivityErrorException(ex))
                {
                    Log.WarnFormat("Proxy error happened while connecting to '{0}' location", ex, location.Name);
                    return AutoUpdateResult.ProxyError;
                }

                Log.WarnFormat("Loading of Toolbar version for '{0}' location failed ", ex, location.Name);
                return AutoUpdateResult.OtherError;
            }
        }

        /// <summary>
        /// A failed cache write is only logged, so a successful download is still returned as a
        /// success even when the file cannot be written.
        /// </summary>
        private void StorePackageInfoLocally(string packageDetailsString)
        {
            try
            {
                var fileStorage = _fileStorageFactory.Create(_toolbarDirectoriesProvider.SafeModeToolbarPackageInfoCacheFilePath);
                fileStorage.Store(packageDetailsString);
            }
            catch (Exception ex)
            {
                Log.Warn("An error occurred while trying to save toolbar package information to local storage", ex);
            }
        }

        /// <summary>
        /// Unlike the fetch methods, this one throws: an exception when nothing was ever stored,
        /// and whatever deserialization raises for bad content.
        /// </summary>
        public async Task<IToolbarAutoUpdateDetailsDto> TryLoadingToolbarUpdateInfoFromLocalStorage()
        {
            var fileStorage = _fileStorageFactory.Create(_toolbarDirectoriesProvider.SafeModeToolbarPackageInfoCacheFilePath);
            var packageDetailsString = fileStorage.Load();
            if (packageDetailsString == null)
            {
                throw new Exception(
                    "An error occurred while retrieving toolbar package information and safe mode failed as there was no package information saved to local storage.");
            }

            return await _jsonSerializer.DeserializeAsync<ToolbarAutoUpdateDetailsDto>(packageDetailsString);
        }
    }
}
