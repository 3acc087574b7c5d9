/*
 * Reports a failed login to the public MIS endpoint as a JSON PUT. The event carries the wire
 * forms of login type and result, the user name, the toolbar server URI from the context, the
 * local machine name and a millisecond timestamp taken at call time. A single HTTP client is built
 * lazily on first use and shared by later calls. Serialization runs outside the try block, so its
 * exceptions reach the caller, while send failures are only logged.
 */
using Common.Logging;
using JetBrains.Annotations;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Serialization;
using BrariVan.Toolbar.Foundation.Time;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.Http.MISService
{
    internal class MISPublicServiceClient : IMISPublicServiceClient
    {
        private static readonly ILog Log = LogManager.GetLogger<MISPublicServiceClient>();
        private static readonly Uri MisEventUri = new Uri("/tbws/api/mis_public/failedLogin", UriKind.Relative);

        private readonly IToolbarContext _toolbarContext;
        private readonly IJsonSerializer _jsonSerializer;
        /// <summary>
        /// Created on the first send rather than in the constructor. Lazy's default thread-safe
        /// mode runs the factory once even with concurrent callers.
        /// </summary>
        private readonly Lazy<IHttpClientFacade> _httpClient;

        public MISPublicServiceClient(
            [NotNull] IHttpClientFactory httpClientFactory,
            [NotNull] IToolbarContext toolbarContext,
            [NotNull] IJsonSerializer jsonSerializer
        )
        {
            _toolbarContext = toolbarContext;
            _jsonSerializer = jsonSerializer;
            _httpClient = new Lazy<IHttpClientFacade>(() => httpClientFactory.Create(
                    RequestOption.EnableKeepAlive,
                    RequestOption.TimeoutIs10Sec,
                    RequestOption.DisableRetry
                ));
        }

        public async Task RegisterFailedLoginEvent(LoginType loginType, LoginResult loginResult, string userName)
        {
            var toolbarEvent = new Dictionary<string, object>
            {
                { "name", "failed-login" },
                { "timestamp", UnixTimeConverter.GetCurrentUnixTimestampMillis() },
                { "loginResult", loginResult.ToWireFormat() },
                { "eventSource", "TOOLBAR_NG" },
                { "serverURL", _toolbarContext.Location.ToolbarServerUri.ToString() },
                { "userName", userName },
                { "loginType", loginType.ToWireFormat() },
                {"clientHostname", Environment.MachineName }
            };

            var json = await _jsonSerializer.SerializeAsync(toolbarEvent).ConfigureAwait(false);
            Log.InfoFormat("Sending MIS Event '{0}: {1}", "failed-login", json);

            try
            {
                // The response status is not inspected; only exceptions thrown by the send are
                // logged.
                await _httpClient.Value.PutJsonAsync(MisEventUri, json).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Log.WarnFormat("An error occurred when publishing MIS event {0}", ex, "failed-login");
            }
        }
    }
};
