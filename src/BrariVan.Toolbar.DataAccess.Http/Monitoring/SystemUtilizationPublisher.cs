/*
 * Posts a nested dictionary of utilization metrics as JSON to a fixed relative metrics endpoint,
 * wrapping each post in a Polly retry policy. The HTTP facade is built lazily on the first
 * Publish, with keep-alive off, a 20-second timeout and the facade's own retry option disabled,
 * leaving retries to the policy.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

using Common.Logging;

using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.DataAccess.Http.Utils;
using BrariVan.Toolbar.DataAccess.Monitoring;
using BrariVan.Toolbar.Foundation;

using Newtonsoft.Json;

using Polly;

namespace BrariVan.Toolbar.DataAccess.Http.Monitoring
{
    [ManualRegistration]
    public class SystemUtilizationPublisher: ISystemUtilizationPublisher
    {
        private static readonly ILog Log = LogManager.GetLogger<SystemUtilizationPublisher>();
        private readonly Lazy<IHttpClientFacade> _httpClient;

        public SystemUtilizationPublisher(IHttpClientFactory httpClientFactory)
        {
            // Lazy defers the factory call until the first Publish; with the default Lazy mode the
            // facade is created once even under concurrent first calls.
            _httpClient = new Lazy<IHttpClientFacade>(() => httpClientFactory.Create(RequestOption.DisableKeepAlive, RequestOption.TimeoutIs20Sec, RequestOption.DisableRetry));
        }

        public async Task Publish(Dictionary<string, Dictionary<string, object>> utilizationData)
        {
            var serviceUri = new Uri("/tbws/api/user/current/metrics/toolbar_ng", UriKind.Relative);
            // Every exception type is handled by the policy that RetryAndLogAsync builds; after
            // the last attempt, ExecuteAsync rethrows.
            await Policy.Handle<Exception>().RetryAndLogAsync(Log)
                .ExecuteAsync(async () =>
                {
                    // Serialization sits inside the lambda, so each attempt serializes the
                    // dictionary again.
                    await _httpClient.Value.PostJsonAsync(serviceUri, JsonConvert.SerializeObject(utilizationData), HttpCompletionOption.ResponseContentRead).ConfigureAwait(false);
                });
        }
    }
}
