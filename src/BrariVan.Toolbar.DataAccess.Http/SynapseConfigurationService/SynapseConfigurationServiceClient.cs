/*
 * Downloads the Synapse configuration XML from a relative service endpoint and converts it into
 * file DTOs. A request goes out only when the toolbar context reports SAML authentication. The
 * stored timestamp is sent as If-Modified-Since, so the server can answer 304. A null result means
 * there is no new configuration, either because nothing changed or because loading failed. When
 * the load fails or is skipped and no timestamp exists, the toolbar is switched into safe mode.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.DataAccess.Http.Utils;
using BrariVan.Toolbar.DataAccess.SynapseConfigurationService;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Polly;

namespace BrariVan.Toolbar.DataAccess.Http.SynapseConfigurationService
{
    internal class SynapseConfigurationServiceClient : ISynapseConfigurationServiceClient
    {
        private static readonly ILog Log = LogManager.GetLogger<SynapseConfigurationServiceClient>();
        private static readonly Uri ServiceUri = new Uri("/tbws/api/synapse/configuration", UriKind.Relative);

        private readonly Lazy<IHttpClientFacade> _httpClient;
        private readonly ISynapseConfigurationXmlDeserializer _synapseConfigurationXmlDeserializer;
        private readonly IToolbarContext _toolbarContext;
        private readonly IToolbarContextWriter _toolbarContextWriter;

        public SynapseConfigurationServiceClient(
            IHttpClientFactory httpClientFactory,
            ISynapseConfigurationXmlDeserializer synapseConfigurationXmlDeserializer,
            IToolbarContext toolbarContext,
            IToolbarContextWriter toolbarContextWriter)
        {
            _synapseConfigurationXmlDeserializer = synapseConfigurationXmlDeserializer;
            _toolbarContext = toolbarContext;
            _toolbarContextWriter = toolbarContextWriter;

            // The HTTP client is created on first use, not when the object is constructed. Retries
            // come from the Polly policy in LoadConfigurationFromServer, not from the client.
            _httpClient = new Lazy<IHttpClientFacade>(
                () =>
                httpClientFactory.Create(
                    RequestOption.DisableKeepAlive,
                    RequestOption.TimeoutIs20Sec,
                    RequestOption.DisableRetry,
                    true));
        }

        public async Task<ISynapseConfigurationDto> LoadSynapseConfiguration(DateTimeOffset? timestamp)
        {
            try
            {
                // We allow this call only after web sso login has successfully been performed!
                // Otherwise the server call will fail and we need to check if using cached synapse configuration
                // would be the better than to start empty with defaults
                if (_toolbarContext.AuthenticatedWithSaml)
                {
                    // A null from here, meaning 304 Not Modified, returns at once and never
                    // reaches the safe-mode check.
                    return await LoadConfigurationFromServer(timestamp);
                }
                else
                {
                    Log.Info("Skip asking server because there is no web sso authentication");
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so the caller receives null.
                Log.Info("An error occurred while retrieving Synapse configuration from server", e);
            }

            // Fallback to not updated synapse configuration data
            if (!timestamp.HasValue)
            {
                Log.Warn("SAFE MODE: Synapse will use local synapse configuration");
                // With no timestamp there is no earlier configuration to fall back on, so safe
                // mode is signalled before returning null.
                _toolbarContextWriter.NotifyToolbarSafeModeOn();
            }
            return null;
        }

        private async Task<ISynapseConfigurationDto> LoadConfigurationFromServer(DateTimeOffset? timestamp)
        {
            var notModified = false;
            DateTimeOffset? updatedTimestamp = null;
            var configuration = default(string);
            // The delegate returns nothing, so its results are passed out through captured locals;
            // each attempt overwrites them.
            await Policy.Handle<Exception>().RetryAndLogAsync(Log).ExecuteAsync(async () =>
            {
                var response = await _httpClient.Value.GetAsync(ServiceUri, HttpCompletionOption.ResponseContentRead, headers => headers.IfModifiedSince = timestamp, CancellationToken.None).ConfigureAwait(false);
                // 304 must be checked before EnsureSuccessStatusCode, which would throw for any
                // non-2xx code and trigger a retry.
                if (response.StatusCode == HttpStatusCode.NotModified)
                {
                    notModified = true;
                    return;
                }
                response.EnsureSuccessStatusCode();
                // A missing Last-Modified header leaves the timestamp null, so the next call sends
                // no If-Modified-Since.
                updatedTimestamp = response.ContentHeaders.LastModified;
                configuration = await response.ReadContentAsStringAsync();
            });

            if (notModified)
                return null;

            return _synapseConfigurationXmlDeserializer.Deserialize(configuration, updatedTimestamp);
        }
    }
}
