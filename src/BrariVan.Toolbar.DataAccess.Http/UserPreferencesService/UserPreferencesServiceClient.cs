/*
 * Each public call builds a relative URI from the base path, hands a request factory to Send and
 * maps the returned status to a result. Send wraps that factory in a Polly retry policy and turns
 * any 5xx answer into an HttpRequestException, so server errors and connection failures are
 * retried the same way. SaveData reports failures as SaveOperationStatus values and never throws
 * an HttpRequestException, while Load returns null only for 304 and throws on other failures. The
 * only shared mutable state is the retry count, which is read each time Send builds its policy,
 * and the HTTP client, which is created once on first use.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Newtonsoft.Json.Linq;
using Polly;

namespace BrariVan.Toolbar.DataAccess.Http.UserPreferencesService
{
    /// <summary>
    /// Reads and writes the user's preferences on the toolbar server, under the preferences path
    /// plus the additional path it was made for. Each request is retried as the policies received
    /// last say (no retry until then); an answer of 5xx counts as a failed attempt.
    /// </summary>
    internal class UserPreferencesServiceClient : IUserPreferencesServiceClient
    {
        /// <summary>
        /// Static, so one logger serves every instance; _clientName in each message tells the
        /// instances apart.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger<UserPreferencesServiceClient>();
        /// <summary>
        /// additionalPath is appended with no separator, so "/x" gives ".../preferences/x" but "x"
        /// would give ".../preferencesx".
        /// </summary>
        private const string PreferencesPath = "/tbws/api/user/current/preferences";

        private readonly IToolbarContext _toolbarContext;
        /// <summary>
        /// The default Lazy constructor is thread-safe, so concurrent first requests still create a
        /// single client, and constructing this object sends nothing.
        /// </summary>
        private readonly Lazy<IHttpClientFacade> _httpClient;
        private readonly string _basePath;
        private readonly string _clientName;
        /// <summary>
        /// Zero until SetPolicies is called, which means one attempt per request.
        /// </summary>
        private int _retryCount;

        public UserPreferencesServiceClient(IToolbarContext toolbarContext, IHttpClientFactory httpClientFactory, string additionalPath, string clientName)
        {
            _toolbarContext = toolbarContext;
            _basePath = PreferencesPath + additionalPath;
            _clientName = clientName;
            // Keep-alive is off and there is a 20-second timeout; the only retries counted by
            // _retryCount are the ones Send performs.
            _httpClient = new Lazy<IHttpClientFacade>(() => httpClientFactory.Create(RequestOption.DisableKeepAlive, RequestOption.TimeoutIs20Sec, RequestOption.DisableRetry));
        }

        public void SetPolicies(PreferencesPoliciesDto policies)
        {
            // A negative count is clamped, so -3 becomes 0 and each request is tried exactly once.
            _retryCount = Math.Max(0, policies.RetryCount);
        }

        /// <summary>
        /// Sends one update (a delete when it is marked removed); a write is conditional on the
        /// version the cache holds. The server answers 412 when the cache is behind (synchronize
        /// first) and 409 when the whole document must be written again.
        /// </summary>
        public async Task<ISaveOperationResult> SaveData(IPreferenceUpdate update, DateTimeOffset? cacheTimestamp, string entityTag)
        {
            // Without a session the method returns immediately, with no request and no exception.
            if (_toolbarContext.Session == null)
            {
                Log.Warn($"{_clientName}: toolbar not authenticated, '{update.Key}' not saved");
                return new SaveOperationResult(SaveOperationStatus.ToolbarNotAuthenticated);
            }

            // The key's leading slashes are dropped before it is joined to the base path.
            var uri = KeyUri(update.Key);
            // These conditions are passed to the PUT only; a delete goes out without them.
            Action<HttpRequestHeaders> conditions = headers =>
            {
                // A null timestamp leaves If-Unmodified-Since unset.
                headers.IfUnmodifiedSince = cacheTimestamp;
                if (entityTag != null)
                {
                    // The tag is added without validation, so it is sent exactly as given,
                    // including any quotes the caller put on it.
                    headers.TryAddWithoutValidation("If-Match", entityTag);
                }
            };
            try
            {
                // The factory runs once per attempt, so each retry sends a fresh request. The cast
                // gives both branches of the conditional a common type.
                using (var response = await Send(async () => update.IsRemoved
                           ? (IResponse)await _httpClient.Value.DeleteAsync(uri)
                           : await _httpClient.Value.PutJsonAsync(uri, update.Data, conditions)))
                {
                    // Send throws only for 5xx, so 4xx answers arrive here. Codes not listed fall
                    // through to EnsureSuccessStatusCode, so a 404, for example, ends as
                    // ServerError in the catch below.
                    switch (response.StatusCode)
                    {
                        case HttpStatusCode.PreconditionFailed:
                            return new SaveOperationResult(SaveOperationStatus.SynchronizationRequired);
                        case HttpStatusCode.Conflict:
                            return new SaveOperationResult(SaveOperationStatus.FullUpdateRequired);
                        case HttpStatusCode.Unauthorized:
                        case HttpStatusCode.Forbidden:
                            return new SaveOperationResult(SaveOperationStatus.ToolbarNotAuthenticated);
                    }
                    response.EnsureSuccessStatusCode();
                    // Content headers exist only on a GET-style response; for any other response
                    // the Last-Modified value is null and only the ETag is returned.
                    var getResponse = response as IGetResponse;
                    return new SaveOperationResult(SaveOperationStatus.Success, getResponse?.ContentHeaders.LastModified, response.GetETag());
                }
            }
            catch (HttpRequestException e)
            {
                // This catch also receives the last error once Send's retries are used up, so
                // repeated 5xx answers become ServerError rather than an exception.
                Log.Warn($"{_clientName}: saving '{update.Key}' failed", e);
                return new SaveOperationResult(SaveOperationStatus.ServerError);
            }
        }

        public Task<IPreferencesDiff> LoadData(bool skipServerCache)
        {
            return Load(headers =>
            {
                if (skipServerCache)
                {
                    // no-cache is added only on request; otherwise the request carries no
                    // Cache-Control header.
                    headers.CacheControl = new CacheControlHeaderValue { NoCache = true };
                }
            });
        }

        /// <summary>
        /// Asks for what changed since the given version; null when nothing did (304).
        /// </summary>
        public Task<IPreferencesDiff> LoadDataDiff(DateTimeOffset? timestamp, string entityTag)
        {
            return Load(headers =>
            {
                // A null timestamp leaves If-Modified-Since unset.
                headers.IfModifiedSince = timestamp;
                if (entityTag != null)
                {
                    // As in SaveData, the tag is sent unvalidated and exactly as the caller holds
                    // it.
                    headers.TryAddWithoutValidation("If-None-Match", entityTag);
                }
            });
        }

        private async Task<IPreferencesDiff> Load(Action<HttpRequestHeaders> setHeaders)
        {
            var uri = new Uri(_basePath, UriKind.Relative);
            // Send returns IResponse; the cast relies on GetAsync returning an IGetResponse.
            using (var response = (IGetResponse)await Send(async () =>
                       await _httpClient.Value.GetAsync(uri, HttpCompletionOption.ResponseContentRead, setHeaders)))
            {
                // 304 is checked before the success check, so "nothing changed" becomes null
                // rather than an exception.
                if (response.StatusCode == HttpStatusCode.NotModified)
                {
                    return null;
                }
                // Any other non-success status throws out of LoadData and LoadDataDiff, because
                // unlike SaveData these methods do not catch.
                response.EnsureSuccessStatusCode();
                // The body must be a JSON object; an array or malformed text makes JObject.Parse
                // throw.
                var data = JObject.Parse(await response.ReadContentAsStringAsync());
                return new PreferencesDiff(data, response.ContentHeaders.LastModified, response.GetETag());
            }
        }

        /// <summary>
        /// A server error (5xx) or a failed connection is retried; the last one is thrown.
        /// </summary>
        private Task<IResponse> Send(Func<Task<IResponse>> request)
        {
            // RetryAsync(n) allows n+1 attempts with no delay between them. For example, a count
            // of 2 sends up to three requests and rethrows the third failure. The count is
            // captured when this policy is built.
            return Policy.Handle<HttpRequestException>().RetryAsync(_retryCount,
                    (e, attempt) => Log.Warn($"{_clientName}: retry {attempt} of {_retryCount}", e))
                .ExecuteAsync(async () =>
                {
                    var response = await request();
                    // Codes from 500 upward are turned into exceptions so the policy, which
                    // handles only HttpRequestException, retries them.
                    if ((int)response.StatusCode >= 500)
                    {
                        var status = response.StatusCode;
                        // The failed response is disposed before throwing, because nothing else
                        // holds it once the exception replaces it.
                        response.Dispose();
                        throw new HttpRequestException($"{(int)status} {status}");
                    }
                    return response;
                });
        }

        private Uri KeyUri(string key)
        {
            // For example, key "/theme" or "theme" both give base + "/theme"; the key is not
            // escaped, so its characters go into the path as given.
            return new Uri(_basePath + "/" + key.TrimStart('/'), UriKind.Relative);
        }
    }
}
