/*
 * Adds an X-Session-ID header carrying the constructor's session id to every request that passes
 * through, and logs the assignment at Trace level with the request's shared id.
 */
using Common.Logging;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    internal class SetXSessionUidHandler : DelegatingHandler
    {
        private static readonly ILog Log = LogManager.GetLogger<SetXSessionUidHandler>();

        private const string XSessionUidHeaderName = "X-Session-ID";

        private readonly string _sessionId;

        public SetXSessionUidHandler(HttpMessageHandler innerHandler, string sessionId) : base(innerHandler)
        {
            _sessionId = sessionId;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            request.Headers.Add(XSessionUidHeaderName, _sessionId);
            Log.TraceFormat("{0}={1} header has been assigned to request {2}", XSessionUidHeaderName, _sessionId, request.GetOrSetupId());
            return base.SendAsync(request, cancellationToken);
        }
    }
}
