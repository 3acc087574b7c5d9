/*
 * A single Send step taking a request and cancellation token and returning the response
 * asynchronously.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    internal interface ILoggingHandler
    {
        Task<HttpResponseMessage> Send(HttpRequestMessage request, CancellationToken cancellationToken);
    }
}
