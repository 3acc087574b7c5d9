/*
 * Gives each HttpRequestMessage a stable numeric id. The id is stored in the message's Properties,
 * so every handler that asks for it gets the same value for the same request.
 */
using System.Net.Http;
using System.Threading;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    internal static class RequestMessageHelper
    {
        private const string RequestIdPropertyName = "RequestID";

        public static long GetOrSetupId(this HttpRequestMessage requestMessage)
        {
            long requestId;
            object oId;
            if (requestMessage.Properties.TryGetValue(RequestIdPropertyName, out oId) && oId is long)
            {
                requestId = (long) oId;
            }
            else
            {
                // Interlocked keeps ids unique across threads; the first request gets 1 and each
                // new request gets the next number.
                requestId = Interlocked.Increment(ref _requestId);
                requestMessage.Properties[RequestIdPropertyName] = requestId;
            }

            return requestId;
        }

        private static long _requestId = 0;
    }
}
