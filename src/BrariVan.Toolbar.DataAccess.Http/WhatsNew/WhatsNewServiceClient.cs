/*
 * Client for the "what's new" HTTP service. It searches entries for app keys, fetches and marks
 * read entries, and loads entry images. Every public call first checks a feature flag. When the
 * flag is off, the call returns an empty or negative result without needing authentication.
 * Otherwise the call requires SAML authentication and then sends the request through a Polly
 * policy with three retries. The HTTP client is created lazily and shared by all calls. MarkAsRead
 * turns failures into `false`. The other calls log the error and rethrow it.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.DataAccess.Http.Utils;
using BrariVan.Toolbar.DataAccess.WhatsNew;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Serialization;
using BrariVan.Toolbar.Foundation.Time;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Polly;

namespace BrariVan.Toolbar.DataAccess.Http.WhatsNew
{
    [ManualRegistration]
    internal sealed class WhatsNewServiceClient : IWhatsNewServiceClient, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger<WhatsNewServiceClient>();
        private const string WhatsNewApiUrl = "/aap/user-guides/api/v2/whatsnew";
        /// <summary>
        /// Look-back window for both the search and the read-status queries. Sixty days equals
        /// 5,184,000,000 ms subtracted from the current UTC time.
        /// </summary>
        private const int DaysPeriod = 60;

        private readonly IJsonSerializer _jsonSerializer;
        private readonly Lazy<IHttpClientFacade> _httpClient;
        private readonly IToolbarContext _toolbarContext;
        private readonly IFeatureFlagManager _featureFlagManager;

        /// <summary>
        /// Last flag value seen, used only to log changes. It starts as true, so a first check that
        /// finds the flag off logs "disabled".
        /// </summary>
        private bool _isWhatsNewEnabled = true;

        public WhatsNewServiceClient(IHttpClientFactory httpClientFactory,
                                     IJsonSerializer jsonSerializer,
                                     IToolbarContext toolbarContext,
                                     IFeatureFlagManager featureFlagManager)
        {
            _jsonSerializer = jsonSerializer;
            _toolbarContext = toolbarContext;
            _featureFlagManager = featureFlagManager;

            // The client is built on first use, so a client instance that never makes a request
            // never opens an HTTP client. Retrying is handled by the Polly policy inside each
            // call.
            _httpClient = new Lazy<IHttpClientFacade>(() => httpClientFactory.Create(
                RequestOption.DisableKeepAlive,
                RequestOption.TimeoutIs20Sec,
                RequestOption.DisableRetry));
        }

        /// <summary>
        /// Returns false when the feature is off or every attempt fails. The authentication check
        /// throws outside the try, so an unauthenticated call raises an exception instead of
        /// returning false.
        /// </summary>
        public async Task<bool> MarkAsRead(Guid[] ids, CancellationToken cancellationToken = default)
        {
            if (await IsWhatsNewDisabled())
            {
                return false;
            }

            EnsureToolbarAuthenticated();

            var serviceUri = new Uri(WhatsNewApiUrl + "/read", UriKind.Relative);

            // Ids are sent in hyphenated "D" form. The body is serialized once, so every retry
            // posts the same JSON.
            var json = await _jsonSerializer.SerializeAsync(new MarkAsReadRequest
            {
                WhatsNewIds = ids.Select(id => id.ToString("D")).ToArray()
            });

            try
            {
                await Policy
                    .Handle<Exception>().RetryAndLogAsync(Log)
                    .ExecuteAsync(async () =>
                    {
                        var response = await _httpClient.Value.PostJsonAsync(serviceUri, json,
                            HttpCompletionOption.ResponseContentRead, cancellationToken);
                        // A non-success status throws here, which makes the policy retry the
                        // request.
                        response.EnsureSuccessStatusCode();
                    });

                return true;
            }
            catch (Exception e)
            {
                var message = "An error occurred while trying to mark what's new entries as read: '" +
                              string.Join(", ", ids) + "'";

                switch (e)
                {
                    case HttpRequestException _:
                        Log.Warn(message, e);
                        break;
                    default:
                        Log.Warn(message, e);
                        break;
                }

                return false;
            }
        }

        /// <summary>
        /// The flag check comes before the authentication check, so a disabled feature returns
        /// empty even when unauthenticated. An empty `appKeys` is checked only after
        /// authentication, so it still throws when the toolbar is not authenticated.
        /// </summary>
        public async Task<IWhatsNewEntry[]> SearchWhatsNew(string[] appKeys, CancellationToken cancellationToken = default)
        {
            if (await IsWhatsNewDisabled())
            {
                return Array.Empty<IWhatsNewEntry>();
            }

            EnsureToolbarAuthenticated();

            if (appKeys.Length == 0)
            {
                Log.Info("Nothing to request from whats new as appKeys list empty");
                return Array.Empty<IWhatsNewEntry>();
            }

            var serviceUri = new Uri(WhatsNewApiUrl, UriKind.Relative);

            var json = await _jsonSerializer.SerializeAsync(BuildWhatsNewSearchRequest(appKeys));

            try
            {
                var whatsNew = await Policy
                    .Handle<Exception>().RetryAndLogAsync(Log)
                    .ExecuteAsync(async () =>
                    {
                        var response = await _httpClient.Value.PostJsonAsync(serviceUri, json,
                            HttpCompletionOption.ResponseContentRead, cancellationToken);
                        response.EnsureSuccessStatusCode();

                        var content = await response.ReadContentAsStringAsync();
                        // Deserialized as the concrete entry type and returned as the interface
                        // array through array covariance.
                        return await _jsonSerializer.DeserializeAsync<WhatsNewEntry[]>(content);
                    });

                return whatsNew;
            }
            catch (Exception e)
            {
                Log.Warn("An error occurred while trying to search what's new for app keys: '" +
                         string.Join(", ", appKeys) + "'", e);
                // Unlike MarkAsRead, failures reach the caller after being logged.
                throw;
            }
        }

        /// <summary>
        /// Requests Desktop-channel entries without images for the given keys, with a lower bound
        /// 60 days before now in Unix milliseconds.
        /// </summary>
        private SearchWhatsNewRequest BuildWhatsNewSearchRequest(string[] appKeys)
        {
            var sinceDate = DateTime.UtcNow.AddDays(-DaysPeriod);
            var request = new SearchWhatsNewRequest
            {
                Channel = WhatsNewChannelType.Desktop,
                SinceTs = UnixTimeConverter.GetUnixTimestampMillis(sinceDate),
                WithImage = false,
                AppKeys = appKeys
            };

            return request;
        }

        public async Task<Guid[]> GetReadEntries(CancellationToken cancellationToken = default)
        {
            if (await IsWhatsNewDisabled())
            {
                return Array.Empty<Guid>();
            }

            EnsureToolbarAuthenticated();

            // The query string is built once per call, so every retry uses the same `sinceTs`
            // value.
            var serviceUri = new Uri(WhatsNewApiUrl + "/read?" + BuildGetReadQueryString(), UriKind.Relative);

            try
            {
                var res = await Policy
                    .Handle<Exception>().RetryAndLogAsync(Log)
                    .ExecuteAsync(async () =>
                    {
                        var response = await _httpClient.Value.GetAsync(serviceUri, cancellationToken);
                        response.EnsureSuccessStatusCode();

                        var content = await response.ReadContentAsStringAsync();
                        return await _jsonSerializer.DeserializeAsync<Guid[]>(content);
                    });

                return res;
            }
            catch (Exception e)
            {
                Log.Warn("An error occurred while trying to get what's new read status", e);
                throw;
            }
        }

        /// <summary>
        /// The HttpUtility collection's ToString produces URL-encoded `channel=…&amp;sinceTs=…`
        /// text.
        /// </summary>
        private string BuildGetReadQueryString()
        {
            var sinceDate = DateTime.UtcNow.AddDays(-DaysPeriod);
            var qs = HttpUtility.ParseQueryString("");
            qs.Add("channel", WhatsNewChannelType.Desktop.ToString());
            qs.Add("sinceTs", UnixTimeConverter.GetUnixTimestampMillis(sinceDate).ToString());

            return qs.ToString();
        }

        public async Task<string> GetWhatsNewImageBase64(Guid id, CancellationToken cancellationToken = default)
        {
            if (await IsWhatsNewDisabled())
            {
                return null;
            }

            EnsureToolbarAuthenticated();

            var serviceUri = new Uri($"{WhatsNewApiUrl}/{id:D}/image", UriKind.Relative);

            try
            {
                var whatsNewImage = await Policy
                    .Handle<Exception>().RetryAndLogAsync(Log)
                    .ExecuteAsync(async () =>
                    {
                        var response = await _httpClient.Value.GetAsync(serviceUri, cancellationToken);

                        // A 404 returns null from inside the delegate, so it is neither retried
                        // nor logged as an error. The caller simply gets null.
                        if (response.StatusCode == HttpStatusCode.NotFound)
                        {
                            Log.Info($"Image for what's new entry '{id:D}' was not found");
                            return null;
                        }

                        response.EnsureSuccessStatusCode();

                        var content = await response.ReadContentAsStringAsync();
                        var parsed = await _jsonSerializer.DeserializeAsync<WhatsNewImageResponse>(content);

                        return parsed.ImageBase64Url;
                    });

                return whatsNewImage;
            }
            catch (Exception e)
            {
                Log.Warn("An error occurred while trying to get what's new image", e);
                throw;
            }
        }

        /// <summary>
        /// Queries the flag on every call, passing false as the second argument. It returns true
        /// when the feature is off.
        /// </summary>
        private async Task<bool> IsWhatsNewDisabled()
        {
            var isWhatsNewEnabled = await _featureFlagManager.GetFlagValueAsync("toolbar.ui.whats_new_enabled", false);

            if (_isWhatsNewEnabled != isWhatsNewEnabled)
            {
                _isWhatsNewEnabled = isWhatsNewEnabled;
                Log.Info("What's New " + (isWhatsNewEnabled ? "enabled" : "disabled") + " by feature flag");
            }

            return !isWhatsNewEnabled;
        }

        /// <summary>
        /// Checks SAML authentication specifically. The exception message refers to the snapshot
        /// service even though this class serves "what's new".
        /// </summary>
        private void EnsureToolbarAuthenticated()
        {
            if (!_toolbarContext.AuthenticatedWithSaml)
            {
                Log.Warn("Toolbar not authenticated: cannot use snapshot service anonymous");
                throw new InvalidOperationException(
                    "Toolbar not authenticated: cannot use snapshot service anonymous");
            }
        }

        /// <summary>
        /// Disposes the HTTP client only if it was created; touching `Value` otherwise would build
        /// a client just to dispose it.
        /// </summary>
        public void Dispose()
        {
            if (_httpClient.IsValueCreated)
            {
                _httpClient.Value.Dispose();
            }
        }
    }
}
