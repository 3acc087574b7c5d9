/*
 * Marks a deliberately aborted TLS handshake, and provides helpers that look for that marker two
 * levels deep inside an HttpRequestException and pick out the matching message.
 */
using BrariVan.Toolbar.Foundation;
using System;
using System.Net.Http;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    internal class StopOnHandshakeException : ApplicationException
    {
        public StopOnHandshakeException(string message) : base(message)
        {
        }
    }

    internal static class StopOnHandshakeExceptionHelper
    {
        public static bool IsExpectedOnConnectivityCheck(this HttpRequestException exception)
        {
            Argument.RequireNotNull(exception, "exception");
            // Only the inner exception's own inner exception is checked; a marker nested at any
            // other depth is not recognised.
            return exception.InnerException != null && exception.InnerException.InnerException is StopOnHandshakeException;
        }

        public static string EndMessage(this HttpRequestException exception)
        {
            Argument.RequireNotNull(exception, "exception");
            // Falls back to the outer message when the two-level chain is incomplete.
            if (exception.InnerException == null || exception.InnerException.InnerException == null)
                return exception.Message;

            return exception.InnerException.InnerException.Message;
        }
    }
}
