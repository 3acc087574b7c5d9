using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    /// <summary>
    /// Gives every outgoing request its id (the one the log lines name) before the retry loop, so
    /// all attempts of one request share it.
    /// </summary>
    internal class GenerateRequestUidHandler : DelegatingHandler
    {
        public GenerateRequestUidHandler(HttpMessageHandler innerHandler) : base(innerHandler)
        {
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            request.GetOrSetupId();
            return base.SendAsync(request, cancellationToken);
        }
    }
}
