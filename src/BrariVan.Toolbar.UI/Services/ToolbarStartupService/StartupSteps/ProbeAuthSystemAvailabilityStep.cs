/*
 * Probes whether the WebSSO and CIDP login hosts can be reached and writes the results into the
 * toolbar context. GetUrisToCheck first fetches a name/url host list from the server and turns
 * each matching entry into an https base address. If the fetch or parse fails, it falls back to
 * the location configuration. Perform then probes each chosen host in parallel, matches each
 * result back to a system by comparing address strings with the host fields set during that
 * lookup, and enqueues one analytics event per system. A probe never throws; any failure counts as
 * unavailable.
 */
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.AuthSystems;
using BrariVan.Toolbar.DataAccess.Http;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Microsoft.Practices.Unity.Utility;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    internal class ProbeAuthSystemAvailabilityStep : IStartupStep
    {
        /// <summary>
        /// Relative path of the host list; the JSON body is read as a list of UriMap entries.
        /// </summary>
        private readonly Uri _uriToGetAuthSystems = new Uri(uriString: "/tbws/auth-system-hosts", uriKind: UriKind.Relative);

        /// <summary>
        /// Addresses taken from the location configuration, used only when the fetched list cannot
        /// supply a host.
        /// </summary>
        private Uri _webSsoUri;
        private Uri _cidpUri;
        /// <summary>
        /// Base addresses that are actually probed; GetUrisToCheck sets them and Perform reads them
        /// to route results, so they must be set before that comparison, and they keep their values
        /// between runs of this step.
        /// </summary>
        private Uri _webSsoHostUri;
        private Uri _cidpHostUri;
        private static readonly ILog Log = LogManager.GetLogger<ProbeAuthSystemAvailabilityStep>();
        private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
        private readonly Lazy<IHttpClientFacade> _httpClientLazy;
        private IHttpClientFacade _httpClient => _httpClientLazy.Value;

        public IProgressStatus Report { get; } = ProgressStatus.ProbingAuthSystems;

        public ProbeAuthSystemAvailabilityStep(
            IAutopushAnalyticServiceClient autopushAnalyticServiceClient
            , IHttpClientFactory httpClientFactory)
        {
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
            // The client is built on first use, with options that turn off keep-alive and retries
            // and set a 20-second timeout.
            _httpClientLazy = new Lazy<IHttpClientFacade>(() =>
            {
                return httpClientFactory.Create(RequestOption.DisableKeepAlive,
                        RequestOption.TimeoutIs20Sec,
                        RequestOption.DisableRetry);
            });
        }

        public async Task Perform(StartupContext startupContext)
        {
            var toolbarContext = startupContext.ToolbarContext;
            // Task.WhenAll returns results in the order of the address list, each pair holding the
            // probed address string and whether it was reachable.
            var pairs = await Task.WhenAll((await GetUrisToCheck(toolbarContext)).Select(async uri => await CheckHostAvailabilityAsync(uri)).ToArray());
            foreach (var pair in pairs)
            {
                Log.Info($"Host '{pair.First}' " + $"availability result: {pair.Second}");
                // Both sides come from ToString on the same Uri object, so they match exactly; if
                // both systems resolve to the same host, only the WebSSO branch takes the result.
                if (pair.First == _webSsoHostUri?.ToString())
                {
                    toolbarContext.IsWebSsoAvailable = pair.Second;
                    _autopushAnalyticServiceClient.EnqueueEventPublish(ProbeAuthSystemEvent.Create("WebSSO", pair.Second));
                }
                else if (pair.First == _cidpHostUri?.ToString())
                {
                    toolbarContext.IsCidpAvailable = pair.Second;
                    _autopushAnalyticServiceClient.EnqueueEventPublish(ProbeAuthSystemEvent.Create("CIDP", pair.Second));
                }
            }
        }
        private async Task<List<Uri>> GetUrisToCheck(IToolbarContext toolbarContext)
        {
            var urisToCheck = new List<Uri>();
            _webSsoUri = new Uri(toolbarContext.Location?.Environment?.WebSsoSamlServiceConfig?.Url);
            _cidpUri = toolbarContext.Location?.Environment?.CidpOperationsConfig?.ResetPasswordUri;

            try
            {
                var authSystem = await _httpClient.GetAsync(_uriToGetAuthSystems);
                var response = await authSystem.ReadContentAsStringAsync();
                var json = JsonConvert.DeserializeObject<List<UriMap>>(response);

                Uri fetchedUri = null;
                foreach (var item in json)
                {
                    var uBuilder = new UriBuilder(item.url);
                    uBuilder.Scheme = "https";
                    uBuilder.Port = -1;
                    // Names match case-insensitively; any other name is ignored, and a later entry
                    // with the same name replaces an earlier one.
                    if (string.Equals(item.name, "websso", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Log.Info($"Fetched webssoUri = {item.url}");
                        fetchedUri = uBuilder.Uri;
                        if (fetchedUri == null)
                        {
                            Log.Info($"Falling back to = {_webSsoHostUri} since fetchedUri was null");
                            _webSsoHostUri = GetBaseUri(_webSsoUri);
                        }
                        else
                        {
                            _webSsoHostUri = GetBaseUri(fetchedUri);
                        }
                    }
                    if (string.Equals(item.name, "cidp", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Log.Info($"Fetched cidpUri = {item.url}");
                        fetchedUri = uBuilder.Uri;
                        if(fetchedUri == null)
                        {
                            _cidpHostUri = GetBaseUri(_cidpUri);
                            Log.Info($"Falling back to = {_cidpHostUri} since fetchedUri was null");
                        }
                        else
                        {
                            _cidpHostUri = GetBaseUri(fetchedUri);
                        }
                    }
                }

                // Unlike the catch path, a system absent from the fetched list is not filled in
                // from the location configuration.
                if (_webSsoHostUri == null)
                {
                    Log.Warn("_webSsoHostUri is null, skipping availability check.");
                }
                else
                {
                    urisToCheck.Add(_webSsoHostUri);
                }

                if (_cidpHostUri == null)
                {
                    Log.Warn("_cidpHostUri is null, skipping availability check.");
                }
                else
                {
                    urisToCheck.Add(_cidpHostUri);
                }

                return urisToCheck;
            }
            catch (Exception ex)
            {
                // Reached for any failure in the request, reading or parsing, including a body of
                // JSON null, which makes the loop throw.
                Log.Warn($"Failed to fetch uris from {_uriToGetAuthSystems}, Exception: {ex.Message}");
                // If toolbar fails to fetch the hosts, then it should fall back
                // to using the location configuration.
                _webSsoHostUri = GetBaseUri(_webSsoUri);
                // WebSSO is always added on this path, while CIDP is probed only when the location
                // configuration provides a reset-password address.
                _cidpHostUri = _cidpUri == null ? null : GetBaseUri(_cidpUri);
                urisToCheck.Add(_webSsoHostUri);
                if (_cidpHostUri != null)
                {
                    urisToCheck.Add(_cidpHostUri);
                }
                return urisToCheck;
            }
        }
        private Uri GetBaseUri(Uri uri)
        {
            return new Uri(uri.Scheme + "://" + uri.Authority);
        }

        /// <summary>
        /// Only the response headers are awaited; any status other than 401 or 403, including 404
        /// or 500, counts as reachable.
        /// </summary>
        private async Task<Pair<string, bool>> CheckHostAvailabilityAsync(Uri uri)
        {
            try
            {
                int statusCode = (int)(await _httpClient.GetAsync(
                    uri,
                    HttpCompletionOption.ResponseHeadersRead,
                    headers => { } // means to not enrich request headers
                )).StatusCode;

                Log.Info($"GET {uri} returned {statusCode}");

                if (statusCode == (int)HttpStatusCode.Forbidden || statusCode == (int)HttpStatusCode.Unauthorized)
                {
                    Log.Warn($"GET {uri} returned {statusCode} - likely blocked by a client-side proxy.");
                    return new Pair<string, bool>(uri.ToString(), false);
                }

                return new Pair<string, bool>(uri.ToString(), true);
            }
            catch (HttpRequestException ex)
            {
                Log.Warn($"Network error reaching '{uri}': {ex.Message}");
                return new Pair<string, bool>(uri.ToString(), false);
            }
            catch (Exception ex)
            {
                Log.Warn($"Unexpected error checking availability of '{uri}': {ex.Message}");
                return new Pair<string, bool>(uri.ToString(), false);
            }
        }

        public string Description { get { return "Probing Auth Systems for WebSSO and CIDP"; } }
    }
}
