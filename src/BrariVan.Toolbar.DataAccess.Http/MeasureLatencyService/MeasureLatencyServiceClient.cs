using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.DataAccess.MeasureLatencyService;

namespace BrariVan.Toolbar.DataAccess.Http.MeasureLatencyService
{
    /// <summary>
    /// One HEAD request to the toolbar server per ping, which the latency monitoring job times;
    /// the logging handler leaves these requests out of the server data log. A failing status
    /// throws, so the job records no sample for it.
    /// </summary>
    internal class MeasureLatencyServiceClient : IMeasureLatencyServiceClient
    {
        public static readonly Uri ResourceName = new Uri("/tbws/api/public/ping", UriKind.Relative);

        private readonly Lazy<IHttpClientFacade> _httpClient;

        public MeasureLatencyServiceClient(IHttpClientFactory httpClientFactory)
        {
            _httpClient = new Lazy<IHttpClientFacade>(() => httpClientFactory.Create(RequestOption.DisableKeepAlive, RequestOption.TimeoutIs10Sec, RequestOption.DisableRetry));
        }

        public async Task PingAsync()
        {
            using (var response = await _httpClient.Value.HeadAsync(ResourceName).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
            }
        }
    }
}
