/*
 * Sends a bespoke MIS event to the toolbar web service as a JSON PUT to a relative event URL. The
 * constructor picks the source tag once from the toolbar context, using the lite name for NG Lite
 * instances. RegisterEvent first checks SAML authentication. It then writes the source into both
 * the caller's parameter dictionary and the outer event, serializes the event with a serializer
 * taken from the factory, and sends it over an HTTP client that is created and disposed per call.
 * Failures are only logged and are never returned to the caller.
 */
using Common.Logging;
using JetBrains.Annotations;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Serialization;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.Http.MISService
{
    /// <inheritdoc cref="IBespokeMISServiceClient"/>
    [ManualRegistration]
    public class BespokeMISServiceClient : IBespokeMISServiceClient
    {
        private static readonly ILog Log = LogManager.GetLogger<BespokeMISServiceClient>();
        private const string MisEventUrl = "/tbws/api/mis/event";
        private const string ApplicationField = "application";
        private const string EventTypeField = "eventType";
        private const string ParamatersField = "parameters";
        private const string ToolbarSourceName = "TOOLBAR_NG";
        private const string ToolbarLiteSourceName = "NG_LITE";
        private const string MisSourceFieldName = "source";

        private readonly IHttpClientFactory _httpClientFactory;
        private readonly Func<IJsonSerializer> _jsonSerializerFactory;
        /// <summary>
        /// Source tag stamped into each event. It is read from IsNgLiteInstance once in the
        /// constructor, so a later change on the context is not picked up.
        /// </summary>
        private readonly string _source;
        private IToolbarContext _toolbarContext;

        /// <inheritdoc cref="IBespokeMISServiceClient"/>
        public BespokeMISServiceClient(
            [NotNull] IHttpClientFactory httpClientFactory,
            [NotNull] Func<IJsonSerializer> jsonSerializerFactory,
            [NotNull] IToolbarContext toolbarContext
        )
        {
            _httpClientFactory = httpClientFactory;
            _jsonSerializerFactory = jsonSerializerFactory;
            _toolbarContext = toolbarContext;
            _source = _toolbarContext.IsNgLiteInstance ? ToolbarLiteSourceName : ToolbarSourceName;
        }

        /// <summary>
        /// Declared async void, so the caller regains control at the first await and cannot observe
        /// completion or failure. Every exception inside the try is caught and logged below.
        /// </summary>
        public async void RegisterEvent(
            string appName,
            string eventType,
            Dictionary<string, string> parameters
        )
        {
            try
            {
                // Without SAML web SSO the event is dropped before any serialization or network
                // work, leaving only an info log.
                if (!_toolbarContext.AuthenticatedWithSaml)
                {
                    Log.InfoFormat(
                        "Skip publishing bespoke MIS event '{0}' because there is no web sso authentication",
                        eventType
                    );
                    return;
                }

                // These writes go into the caller's own dictionary and overwrite any existing
                // 'source' or 'eventSource' entries. A null dictionary throws here and ends up in
                // the catch block's warning.
                parameters[MisSourceFieldName] = _source;
                parameters["eventSource"] = _source;

                var eventData = new Dictionary<string, object>
                {
                    { "name", "bespoke-event" },
                    { ApplicationField, appName },
                    { EventTypeField, eventType },
                    { ParamatersField, parameters },
                    { "eventSource", _source },
                    { MisSourceFieldName, _source }
                };

                // A new serializer instance is obtained from the factory on each call.
                var json = await _jsonSerializerFactory().SerializeAsync(eventData).ConfigureAwait(false);
                Log.InfoFormat(
                    "Sending bespoke MIS Event '{0}' for application '{1}': {2}",
                    eventType,
                    appName,
                    json
                );
                var url = new Uri(MisEventUrl, UriKind.Relative);
                // One client per event, disposed when the method ends by the using declaration. It
                // is built with keep-alive, the ten-second timeout option and retries disabled.
                using var httpClient = _httpClientFactory.Create(
                    RequestOption.EnableKeepAlive,
                    RequestOption.TimeoutIs10Sec,
                    RequestOption.DisableRetry
                );
                var result = await httpClient.PutJsonAsync(url, json).ConfigureAwait(false);
                // A non-success status is only logged. Nothing is retried or reported to the
                // caller.
                if (!result.IsSuccessStatusCode)
                {
                    Log.WarnFormat(
                        "Sending bespoke MIS Event '{0}' for application '{1}' failed with {2} code",
                        eventType,
                        appName,
                        result.StatusCode
                    );
                }
            }
            catch (Exception ex)
            {
                Log.WarnFormat(
                    "An error occurred when publishing MIS event '{0}' for application '{1}': {2}",
                    eventType,
                    appName,
                    ex
                );
            }
        }
    }
};
