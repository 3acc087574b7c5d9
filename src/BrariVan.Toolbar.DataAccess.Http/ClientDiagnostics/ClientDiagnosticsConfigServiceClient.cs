/*
 * Obtains client diagnostics configuration from the toolbar web service, with a per-user file
 * cache as a fallback. Both public methods go through DownloadConfig, which retries the GET under
 * a logging Polly policy, deserializes the JSON and queues a background write of the raw text to a
 * cache file. It returns null instead of throwing on failure. Only when the download yields null
 * is TryLoadingConfigFromLocalStorage asked for the cached copy. GetFullClientDiagnosticsConfig
 * then falls back to a default config embedded in the assembly, while the per-app
 * GetClientDiagnosticsConfig requires a session and throws when both sources fail.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.ClientDiagnostics;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.DataAccess.Http.Utils;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.FileCache;
using BrariVan.Toolbar.Foundation.Serialization;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Polly;

namespace BrariVan.Toolbar.DataAccess.Http.ClientDiagnostics
{
    internal sealed class ClientDiagnosticsConfigServiceClient : IClientDiagnosticsConfigServiceClient
    {
        private static readonly ILog Log = LogManager.GetLogger<ClientDiagnosticsConfigServiceClient>();

        private readonly IToolbarContext _toolbarContext;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IFileStorageFactory _fileStorageFactory;
        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        private readonly IJsonSerializer _jsonSerializer;

        private const string RelativeServiceUri = "tbws/api/diagnostic/all/current";
        private const string DefaultConfigResourcePath = "ClientDiagnostics.DefaultConfig.json";

        public ClientDiagnosticsConfigServiceClient(
            IToolbarContext toolbarContext,
            IJsonSerializer jsonSerializer,
            IHttpClientFactory httpClientFactory,
            IFileStorageFactory fileStorageFactory,
            IToolbarDirectoriesProvider toolbarDirectoriesProvider)
        {
            _toolbarContext = toolbarContext;

            _jsonSerializer = jsonSerializer;
            _httpClientFactory = httpClientFactory;
            _fileStorageFactory = fileStorageFactory;
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
        }

        /// <summary>
        /// The chain is download, then local cache, then embedded default. Without a session the
        /// first two are skipped, because the cache path depends on the user login.
        /// </summary>
        public async Task<IClientDiagnosticsConfigDto> GetFullClientDiagnosticsConfig(CancellationToken cancellationToken)
        {
            Log.Info("Download client diagnostic config");

            var session = _toolbarContext.Session; 
            IClientDiagnosticsConfigDto config = null;
            if (session != null)
            {
                var chacheFilePath = _toolbarDirectoriesProvider.GetClientDiagnosticsConfigFilePath(session.UserLogin);
                var serviceUri = new Uri(RelativeServiceUri, UriKind.Relative);

                config = await DownloadConfig(serviceUri, chacheFilePath, cancellationToken)
                    ?? await TryLoadingConfigFromLocalStorage(chacheFilePath);
            }
            else
            {
                Log.Info("No user session. Skip downloading config");
            }

            // Also reached when the download and the cache both fail for a known user, not only
            // when there is no session.
            if (config == null)
            {
                Log.InfoFormat("Failed to download or restore config - getting just a predefined one");
                var configString = EmbeddedResourceHelper.GetFileContents(DefaultConfigResourcePath, true);
                config = await DeserializeConfig(configString);
            }

            return config;
        }

        /// <summary>
        /// Throws for a null or empty key list, for a missing session, and when neither the
        /// download nor the cache yields a config; there is no embedded fallback here.
        /// </summary>
        public async Task<IClientDiagnosticsConfigDto> GetClientDiagnosticsConfig(string[] appKeys)
        {
            Argument.RequireNotNull(appKeys, "appKeys");
            Argument.Require(appKeys.Length > 0, "appKeys", "is empty");

            var appKeysDescription = string.Join(",", appKeys);
            Log.InfoFormat("Download client diagnostic config for apps: {0}", appKeysDescription);

            var session = _toolbarContext.Session;
            if (session == null)
            {
                throw new InvalidOperationException("Toolbar is not authenticated");
            }

            // The per-app cache file is derived from the user's full-config cache path by
            // appending the keys; for example "dir\diag.json" with keys "a" and "b" becomes
            // "dir\diag_a_b.json".
            var cacheUri = _toolbarDirectoriesProvider.GetClientDiagnosticsConfigFilePath(session.UserLogin);
            var fileExtension = Path.GetExtension(cacheUri);
            var directoryName = Path.GetDirectoryName(cacheUri);
            if (directoryName == null)
            {
                throw new ApplicationException("That's impossible and could never happen, but somehow directory of connectivity file path is null");
            }
            var cacheFilePath = Path.Combine(directoryName, Path.GetFileNameWithoutExtension(cacheUri));

            var cacheFileName = string.Format("{0}_{1}{2}", cacheFilePath, string.Join("_", appKeys), fileExtension);
            // Each key becomes its own appkey query parameter, so keys "a" and "b" give
            // "tbws/api/diagnostic/connectivity?appkey=a&appkey=b".
            var serviceUri = new Uri("tbws/api/diagnostic/connectivity?appkey=" + string.Join("&appkey=", appKeys), UriKind.Relative);

            // Uses CancellationToken.None, so the caller cannot cancel this request.
            var config = await DownloadConfig(serviceUri, cacheFileName, CancellationToken.None)
                         ?? await TryLoadingConfigFromLocalStorage(cacheFileName);

            if (config == null)
            {
                throw new ApplicationException("Cannot load client diagnostics config for " + appKeysDescription);
            }
            return config;
        }

        /// <summary>
        /// Returns null on any failure, cancellation included, after logging it; callers rely on
        /// that null to move on to the cache.
        /// </summary>
        private async Task<IClientDiagnosticsConfigDto> DownloadConfig(Uri serviceUri, string cacheFileName, CancellationToken cancellationToken)
        {
            var httpClient = _httpClientFactory.Create(RequestOption.EnableKeepAlive, RequestOption.TimeoutIs20Sec,
                RequestOption.DisableRetry);

            IClientDiagnosticsConfigDto config = null;
            try
            {
                string configString = null;
                // The policy handles every exception type, so failed statuses, network errors and
                // malformed JSON are all retried before giving up.
                await Policy.Handle<Exception>().RetryAndLogAsync(Log).ExecuteAsync(async () =>
                {
                    var response = await httpClient.GetAsync(serviceUri, cancellationToken).ConfigureAwait(false);
                    response.EnsureSuccessStatusCode();

                    var newConfigString = await response.ReadContentAsStringAsync();
                    configString = newConfigString;
                    config = await DeserializeConfig(configString);
                });

                // The cache write is fire-and-forget on the thread pool, so this method returns
                // without waiting for the file. A failed write is logged under the given message
                // and never affects the returned config.
                TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(
                    () => StorePackageInfoLocally(cacheFileName, configString), cancellationToken), Log,
                    "Failed to store diagnostic config locally");
            }
            catch (Exception ex)
            {
                Log.Warn("Loading of client diagnostic config from server failed ", ex);
            }

            return config;
        }

        private async Task<IClientDiagnosticsConfigDto> DeserializeConfig(string configString)
        {
            return await _jsonSerializer.DeserializeAsync<ClientDiagnosticsConfigDto>(configString);
        }

        /// <summary>
        /// Overwrites the cache file with the raw server text, so the cache holds exactly what was
        /// downloaded; exceptions are logged, not rethrown.
        /// </summary>
        private void StorePackageInfoLocally(string cacheFileName, string configString)
        {
            try
            {
                var fileStorage = _fileStorageFactory.Create(cacheFileName);
                fileStorage.Store(configString);
            }
            catch (Exception ex)
            {
                Log.Warn("An error occurred while trying to save toolbar package information to local storage", ex);
            }
        }

        /// <summary>
        /// The file read runs on the thread pool. A missing cache (null content) and any read or
        /// deserialization error both give null, so the caller moves on to its next fallback.
        /// </summary>
        private async Task<IClientDiagnosticsConfigDto> TryLoadingConfigFromLocalStorage(string cacheFileName)
        {
            try
            {
                var configString = await TaskHelper.RunOnThreadPool(() =>
                {
                    var fileStorage = _fileStorageFactory.Create(cacheFileName);
                    return fileStorage.Load();
                });

                if (configString == null)
                {
                    Log.Info("Client diagnostics config has never been stored to local storage, we can't recover from this");
                    return null;
                }

                var config = await DeserializeConfig(configString);
                Log.Info("SAFE MODE: Client diagnostics config successfully loaded from local storage");
                return config;
            }
            catch (Exception ex)
            {
                Log.Warn("Exception on getting cached diagnostic config", ex);
                return null;
            }
        }
    }
}
