/*
 * Fetches a user's entitlements for a domain from the web service and caches the raw JSON in a
 * per-user, per-domain file after each successful parse. If the server path fails for any reason,
 * it reads that file instead and switches the toolbar context into safe mode. GetEntitlements
 * takes the user from the current session, while GetEntitlementsForUser takes an explicit user and
 * an optional cookie container. Both return an array that is empty when the response has no data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.EntitlementsService;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.DataAccess.Http.Utils;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.FileCache;
using BrariVan.Toolbar.Foundation.Serialization;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Newtonsoft.Json;
using Polly;

namespace BrariVan.Toolbar.DataAccess.Http.EntitlementsService
{
    internal class EntitlementsServiceClient : IEntitlementsServiceClient
    {
        private readonly IToolbarContext _toolbarContext;
        private readonly IToolbarContextWriter _toolbarContextWriter;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IFileStorageFactory _fileStorageFactory;
        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        private readonly IJsonSerializer _jsonSerializer;

        private static readonly ILog Log = LogManager.GetLogger<EntitlementsServiceClient>();

        public EntitlementsServiceClient(IToolbarContext toolbarContext, IToolbarContextWriter toolbarContextWriter, IHttpClientFactory httpClientFactory, IFileStorageFactory fileStorageFactory, IToolbarDirectoriesProvider toolbarDirectoriesProvider, IJsonSerializer jsonSerializer)
        {
            _toolbarContext = toolbarContext;
            _toolbarContextWriter = toolbarContextWriter;
            _httpClientFactory = httpClientFactory;
            _fileStorageFactory = fileStorageFactory;
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
            _jsonSerializer = jsonSerializer;
        }

        public async Task<IEntitlementDto[]> GetEntitlements(string domainName, CancellationToken cancellationToken = default(CancellationToken))
        {
            Argument.RequireNotNullOrEmpty(domainName, "domainName");

            // A missing session throws before any request is made, and the cache fallback does not
            // cover this case.
            if (_toolbarContext.Session == null)
            {
                throw new InvalidOperationException("Toolbar is not authorized");
            }

            var userName = _toolbarContext.Session.UserLogin;
            // No cookie container is passed when the user comes from the session.
            return await GetEntitlementsForUser(domainName, userName, null, cancellationToken);
        }

        public async Task<IEntitlementDto[]> GetEntitlementsForUser(string domainName, string userName, CookieContainer cookieContainer, CancellationToken cancellationToken = default(CancellationToken))
        {
            Argument.RequireNotNullOrEmpty(domainName, "domainName");
            Argument.RequireNotNullOrEmpty(userName, "userName");

            // Any failure, including cancellation or bad JSON, falls through to the cache. The
            // cache load ignores the cancellation token.
            try
            {
                return await LoadEntitlementsFromServer(domainName, userName, cookieContainer, cancellationToken);
            }
            catch (Exception ex)
            {
                Log.Warn("SAFE MODE: An error occurred while retrieving entitlements, Toolbar will attempt to load it from local storage...", ex);
                return await TryLoadingEntitlementsFromLocalStorage(userName, domainName);
            }
        }

        private async Task<IEntitlementDto[]> LoadEntitlementsFromServer(string domainName, string userName, CookieContainer cookieContainer, CancellationToken cancellationToken)
        {
            // For domain "corp" this gives "/tbws/api/user/current/entitlements/corp". The user
            // segment is always "current", so userName only selects the cache file.
            var relativeUri = string.Format(RelativeUriFormat, "current", domainName);
            var serviceUri = new Uri(relativeUri, UriKind.Relative);

            // The client's own retry is disabled because the Polly policy below supplies the
            // retries. The client is disposed once the call completes.
            using (var httpClient = _httpClientFactory.Create(RequestOption.EnableKeepAlive, RequestOption.TimeoutIs20Sec, RequestOption.DisableRetry, true, cookieContainer))
            {
                // Handle<Exception> retries every failure, including the non-success status codes
                // that EnsureSuccessStatusCode turns into exceptions.
                var entitlementJsonResult = await Policy
                .Handle<Exception>()
                .RetryAndLogAsync(Log)
                .ExecuteAsync(async () =>
                {
                    var responseMessage = await httpClient.GetAsync(serviceUri, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

                    // This  method throws exception, if the call is not successful.
                    responseMessage.EnsureSuccessStatusCode();

                    return await responseMessage.ReadContentAsStringAsync();
                });
                
                // Deserialization runs outside the retry, so malformed JSON is not re-fetched and
                // goes straight to the fallback.
                var entitlementDto = await _jsonSerializer.DeserializeAsync<EntitlementServiceResponce>(entitlementJsonResult).ConfigureAwait(false);

                // The raw JSON is stored only once it has deserialized, so a response that fails to
                // parse leaves the cached one for the safe-mode fallback.
                StoreEntitlementsLocally(userName, domainName, entitlementJsonResult);

                // The dictionary keys are dropped and only its values are returned. A null
                // response or null Data gives an empty array.
                return entitlementDto?.Data?.Select(x => x.Value).ToArray() ?? new IEntitlementDto[0];
            }
        }

        /// <summary>
        /// Write errors are logged and swallowed, so a cache failure never fails a fetch that
        /// already succeeded.
        /// </summary>
        private void StoreEntitlementsLocally(string userName, string domainName, string serverResponse)
        {
            try
            {
                var fileName = _toolbarDirectoriesProvider.GetEntitlementsCacheFilePath(userName, domainName);

                var fileStorage = _fileStorageFactory.Create(fileName);
                fileStorage.Store(serverResponse);
            }
            catch (Exception ex)
            {
                Log.Warn("An error occurred while trying to save entitlements information to local storage", ex);
            }
        }

        private async Task<IEntitlementDto[]> TryLoadingEntitlementsFromLocalStorage(string userName, string domainName)
        {
            try
            {
                var fileName = _toolbarDirectoriesProvider.GetEntitlementsCacheFilePath(userName, domainName);
                var fileStorage = _fileStorageFactory.Create(fileName);

                // A null result means nothing has been cached for this user and domain.
                var entitlementJsonResult = fileStorage.Load();
                if (entitlementJsonResult == null)
                {
                    // This exception is caught below and wrapped like every other failure.
                    throw new Exception("An error occurred while retrieving entitlements and safe mode failed as there was no entitlements saved to local storage.");
                }

                var entitlementDto = await _jsonSerializer.DeserializeAsync<EntitlementServiceResponce>(entitlementJsonResult).ConfigureAwait(false);

                Log.InfoFormat("Entitlements for domain '{0}' were successfully loaded from local storage: {1}", domainName, entitlementDto);

                // Safe mode is flagged only after the cached JSON has deserialized.
                _toolbarContextWriter.NotifyToolbarSafeModeOn();
                
                return entitlementDto?.Data?.Select(x => x.Value).ToArray() ?? new IEntitlementDto[0];
            }
            catch (Exception ex)
            {
                // Every fallback failure reaches the caller as this exception, with the original
                // as its inner exception.
                throw new Exception("An error occurred while retrieving entitlements and safe mode failed.", ex);
            }
        }

        /// <summary>
        /// This type gives the JSON shape: a "data" object whose values are the entitlements.
        /// </summary>
        public class EntitlementServiceResponce
        {
            [JsonProperty(PropertyName = "data")]
            public Dictionary<string, EntitlementDto> Data { get; set; }
        }

        /// <summary>
        /// {0} is the user segment and {1} is the domain name, which is inserted without escaping.
        /// </summary>
        private const string RelativeUriFormat = "/tbws/api/user/{0}/entitlements/{1}";
    }
}
