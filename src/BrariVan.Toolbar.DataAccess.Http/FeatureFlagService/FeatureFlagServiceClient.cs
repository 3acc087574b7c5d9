/*
 * Fetches the toolbar's feature flags over HTTP and caches them in a local file, with one client
 * for authenticated sessions and one for the public endpoint. The shared base class builds a
 * conditional GET from the subclass's URL, adds a "tags=toolbar" parameter, and lets subclasses
 * add headers through ModifyHeaders. It runs the request under a Polly retry policy and turns the
 * outcome into one of three results. An HTTP 304 becomes FeatureFlagResponse.NotModified, a final
 * exception becomes FeatureFlagResponse.Failed, and a success becomes a response holding the
 * flags, Last-Modified and ETag. Callers can store that response with SaveFeatureFlagLocalStorage
 * and read it back with LoadFeatureFlagsFromLocalStorageSafe; both swallow and log errors. Each
 * subclass picks its own cache file path, keyed by a user name.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.DataAccess.Http.Utils;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.FileCache;
using BrariVan.Toolbar.Foundation.Serialization;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Polly;

namespace BrariVan.Toolbar.DataAccess.Http.FeatureFlagService
{
    [ManualRegistration]
    internal class FeatureFlagServiceClient : FeatureFlagServiceClientBase,
        IFeatureFlagServiceClient
    {
        /// <summary>
        /// Passed to the base constructor, so the shared request and cache code logs under this
        /// type's logger.
        /// </summary>
        private static ILog Log = LogManager.GetLogger<FeatureFlagServiceClient>();

        private static readonly Uri FeatureFlagApiUri = new Uri("/tbws/api/feature/", UriKind.Relative);
        private const string UserNameParameterName = "username";

        public FeatureFlagServiceClient(
            IJsonSerializer jsonSerializer,
            IFileStorageFactory fileStorageFactory,
            IToolbarDirectoriesProvider toolbarDirectoriesProvider,
            IToolbarContext toolbarContext,
            IHttpClientFactory httpClientFactory) : base(Log, jsonSerializer, fileStorageFactory, toolbarDirectoriesProvider, toolbarContext, httpClientFactory)
        {
        }

        /// <summary>
        /// Keys the cache file by the user of the first authentication rather than the current
        /// session, so the path stays available after the session ends. It throws when no
        /// authentication has happened yet; the save and load methods catch that and only log it.
        /// </summary>
        private string GetUserNameForCache()
        {
            var userName = _toolbarContext.UserNameAfterFirstAuthentication;
            if (userName == null)
            {
                throw new InvalidOperationException("Toolbar has never been authenticated");
            }

            return userName;
        }

        /// <exception cref="HttpRequestException">API not available</exception>
        /// <exception cref="InvalidOperationException">Toolbar is not authenticated</exception>
        public override async Task<FeatureFlagResponse> GetFeatureFlags(DateTimeOffset? modifiedSince = null, string eTag = null)
        {
            // Unlike the public client, this endpoint needs a live session, so the call fails fast
            // before any request or retry.
            if (_toolbarContext.Session == null)
            {
                throw new InvalidOperationException("Toolbar is not authenticated");
            }

            _ = FeatureFlagApiUri;
            return await GetFeatureFlagsInternal(modifiedSince, eTag);
        }

        internal override Uri GetRequestUrl()
        {
            // The base class then appends "tags=toolbar", so the request carries both the username
            // and the tags parameters.
            return FeatureFlagApiUri.AddParameter(UserNameParameterName, "current");
        }

        protected override string GetLocalStoragePath()
        {
            return _toolbarDirectoriesProvider.GetFeatureFlagCacheFilePath(GetUserNameForCache());
        }
    }

    /// <summary>
    /// Holds the request, retry, response mapping and file-cache logic; subclasses supply only the
    /// endpoint, the cache path and any extra headers.
    /// </summary>
    internal abstract class FeatureFlagServiceClientBase : IFeatureFlagServiceClientBase
    {
        /// <summary>
        /// Set once by the constructor from the subclass's logger.
        /// </summary>
        private ILog Log;

        private const string TagsParameterName = "tags";
        private const string ToolbarTag = "toolbar";

        protected readonly IJsonSerializer _jsonSerializer;
        protected readonly Lazy<IHttpClientFacade> _httpClient;
        protected readonly IFileStorageFactory _fileStorageFactory;
        protected readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        protected readonly IToolbarContext _toolbarContext;

        protected FeatureFlagServiceClientBase(
            ILog log,
            IJsonSerializer jsonSerializer,
            IFileStorageFactory fileStorageFactory,
            IToolbarDirectoriesProvider toolbarDirectoriesProvider,
            IToolbarContext toolbarContext,
            IHttpClientFactory httpClientFactory)
        {
            Log = log;
            _jsonSerializer = jsonSerializer;
            _fileStorageFactory = fileStorageFactory;
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
            _toolbarContext = toolbarContext;
            // The HTTP client is built on first use. Its own retry is turned off because
            // HandleResponseAsync retries through Polly instead, and each attempt has a 10-second
            // timeout.
            _httpClient = new Lazy<IHttpClientFacade>(
                () => httpClientFactory.Create(
                    RequestOption.DisableKeepAlive,
                    RequestOption.TimeoutIs10Sec,
                    RequestOption.DisableRetry,
                    allowAutoRedirect: true));
        }

        /// <exception cref="HttpRequestException">API not available</exception>
        public abstract Task<FeatureFlagResponse> GetFeatureFlags(DateTimeOffset? modifiedSince = null, string eTag = null);

        /// <summary>
        /// Never throws: LoadLocalFeatureFlagsInternal catches every exception and returns
        /// FeatureFlagResponse.Failed.
        /// </summary>
        public async Task<FeatureFlagResponse> LoadFeatureFlagsFromLocalStorageSafe()
        {
            return await LoadLocalFeatureFlagsInternal();
        }

        /// <summary>
        /// Writes the whole response, including LastModified and ETag, so a later load can resume
        /// conditional requests. Any failure, including a missing user name for the path, is logged
        /// as a warning and swallowed.
        /// </summary>
        public async Task SaveFeatureFlagLocalStorage(FeatureFlagResponse featureFlagResponse)
        {
            try
            {
                Log.InfoFormat("Saving feature flags to local storage");

                var fileStorage = GetFeatureFlagFileStorage();

                string toStore = await _jsonSerializer.SerializeAsync(featureFlagResponse);
                fileStorage.Store(toStore);
            }
            catch (Exception e)
            {
                Log.Warn("An error occurred while trying to save feature flags to local storage", e);
            }
        }

        /// <summary>
        /// Sends a conditional GET. If-Modified-Since is set only when modifiedSince has a value,
        /// and If-None-Match only when eTag is non-null. Passing both as null always asks for the
        /// full flag set.
        /// </summary>
        protected async Task<FeatureFlagResponse> GetFeatureFlagsInternal(DateTimeOffset? modifiedSince, string eTag)
        {
            return await HandleResponseAsync(() =>
            {
                return _httpClient.Value.GetAsync(
                    GetRequestUrl().AddParameter(TagsParameterName, ToolbarTag),
                    HttpCompletionOption.ResponseContentRead,
                    headers =>
                    {
                        if (modifiedSince.HasValue)
                        {
                            headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                            headers.IfModifiedSince = modifiedSince.Value;
                        }
                        else
                        {
                            headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                        }

                        if (eTag != null)
                        {
                            headers.Add("If-None-Match", eTag);
                        }

                        // Runs last, so a subclass's headers are added on top of the Accept and
                        // conditional headers for every attempt.
                        ModifyHeaders(headers);
                    },
                    CancellationToken.None);
            }).ConfigureAwait(false);
        }

        private async Task<FeatureFlagResponse> HandleResponseAsync(Func<Task<IGetResponse>> getResponse)
        {
            // Any exception, including the HttpRequestException thrown below for a non-success
            // status, triggers the retry-and-log behaviour.
            var policy = Policy
                .Handle<Exception>()
                .RetryAndLogAsync(Log);

            // Captured by the lambda because a 304 yields a null result that would otherwise look
            // the same as a plain null.
            var notModified = false;

            var result = await policy.ExecuteAndCaptureAsync(async () =>
            {
                var responseMessage = await getResponse().ConfigureAwait(false);

                // Returning instead of throwing on 304 keeps the policy from retrying a response
                // that is not an error.
                if (responseMessage.StatusCode == HttpStatusCode.NotModified)
                {
                    notModified = true;

                    return null;
                }

                if (!responseMessage.IsSuccessStatusCode)
                {
                    // Throwing here makes a 500, for example, go through the retries; once they
                    // run out, FinalException is set and the caller gets Failed.
                    throw new HttpRequestException($"Response contained status code {responseMessage.StatusCode}");
                }

                var json = await responseMessage.ReadContentAsStringAsync().ConfigureAwait(false);

                // The body must be a flat JSON object of flag names to booleans, such as
                // {"newMenu": true}.
                var flags = await _jsonSerializer.DeserializeAsync<Dictionary<string, bool>>(json).ConfigureAwait(false);

                // Kept so the next call can pass them back as If-Modified-Since and If-None-Match.
                var lastModified = responseMessage.ContentHeaders.LastModified;
                var eTag = responseMessage.GetETag();

                return new FeatureFlagResponse(flags, lastModified, eTag);
            });

            // Checked before FinalException, so a 304 on any attempt is reported as NotModified.
            if (notModified)
            {
                return FeatureFlagResponse.NotModified;
            }

            if (result.FinalException != null)
            {
                Log.Warn("Cannot get feature flags", result.FinalException);

                return FeatureFlagResponse.Failed;
            }

            return result.Result;
        }

        private async Task<FeatureFlagResponse> LoadLocalFeatureFlagsInternal()
        {
            try
            {
                Log.Info("Loading feature flags from local storage");

                var fileStorage = GetFeatureFlagFileStorage();
                var jsonContent = fileStorage.Load();

                // A null load means there is no cached content, which is reported as Failed, the
                // same as a read error.
                if (jsonContent == null)
                {
                    return FeatureFlagResponse.Failed;
                }

                // Deserializes the same type that SaveFeatureFlagLocalStorage serialized.
                return await _jsonSerializer.DeserializeAsync<FeatureFlagResponse>(jsonContent);
            }
            catch (Exception e)
            {
                Log.Warn("An error occurred while trying to load feature flags from local storage", e);

                return FeatureFlagResponse.Failed;
            }
        }

        /// <summary>
        /// Builds a new storage object on each call from the subclass's path, so the path follows
        /// the current user name.
        /// </summary>
        private IFileStorage GetFeatureFlagFileStorage()
        {
            var path = GetLocalStoragePath();

            return _fileStorageFactory.Create(path);
        }

        protected abstract string GetLocalStoragePath();

        internal abstract Uri GetRequestUrl();

        /// <summary>
        /// No-op hook; the public client overrides it to send the user name header.
        /// </summary>
        internal virtual void ModifyHeaders(HttpRequestHeaders headers)
        {
        }
    }

    /// <summary>
    /// This feature flag client is used only for case when there is no authentitication cookie. This is for case like 
    /// before webapp login page.
    ///
    /// It's major different from <see cref="FeatureFlagServiceClient"/> is that it uses different api endpoint and it
    /// allows sending simple header with user name.
    /// </summary>
    [ManualRegistration]
    internal class PublicFeatureFlagServiceClient : FeatureFlagServiceClientBase,
        IPublicFeatureFlagServiceClient
    {
        /// <summary>
        /// Passed to the base constructor so shared code logs under this type.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger<PublicFeatureFlagServiceClient>();

        private static readonly Uri PublicFeatureFlagApiUri = new Uri("/tbws/api/public/feature/", UriKind.Relative);

        private const string UserNameHeaderName = "X-User-Name";

        /// <summary>
        /// Fallback user name set by Initialize, used only when there is no session.
        /// </summary>
        private string _supposedUser;

        public PublicFeatureFlagServiceClient(
            IJsonSerializer jsonSerializer,
            IFileStorageFactory fileStorageFactory,
            IToolbarDirectoriesProvider toolbarDirectoriesProvider,
            IToolbarContext toolbarContext,
            IHttpClientFactory httpClientFactory) : base(Log, jsonSerializer, fileStorageFactory, toolbarDirectoriesProvider, toolbarContext, httpClientFactory)
        {
        }

        /// <summary>
        /// No session check here, so this client works before login.
        /// </summary>
        public override async Task<FeatureFlagResponse> GetFeatureFlags(DateTimeOffset? modifiedSince = null, string eTag = null)
        {
            return await GetFeatureFlagsInternal(modifiedSince, eTag);
        }

        /// <summary>
        /// Can be called at any time; the value takes effect on the next request or cache access.
        /// </summary>
        public void Initialize(string supposedUser)
        {
            _supposedUser = supposedUser;
        }

        protected override string GetLocalStoragePath()
        {
            return _toolbarDirectoriesProvider.GetPublicFeatureFlagCacheFilePath(GetCurrentUser());
        }

        internal override Uri GetRequestUrl()
        {
            return PublicFeatureFlagApiUri;
        }

        internal override void ModifyHeaders(HttpRequestHeaders headers)
        {
            var userName = GetCurrentUser();

            // With no session and no Initialize call, the user is null and the header is left out.
            if (!string.IsNullOrEmpty(userName))
            {
                headers.Add(UserNameHeaderName, userName);
            }

            base.ModifyHeaders(headers);
        }

        private string GetCurrentUser()
        {
            // A session login wins over the supposed user, so after login both the header and the
            // cache path follow the real login.
            return _toolbarContext.Session?.UserLogin ?? _supposedUser;
        }
    }
}
