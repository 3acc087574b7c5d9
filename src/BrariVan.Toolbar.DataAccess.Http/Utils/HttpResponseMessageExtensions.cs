/*
 * Checks an HttpResponseMessage's status code and freshness headers, either throwing on an
 * unexpected status or reporting whether the content is unchanged since a given time.
 */
namespace BrariVan.Toolbar.DataAccess.Http.Utils
{
    using System;
    using System.Net;
    using System.Net.Http;
    using Foundation;
    using JetBrains.Annotations;

    public static class HttpResponseMessageExtensions
    {
        /// <summary>
        /// Throws HttpRequestException naming both codes, e.g. expecting 200 but receiving 404
        /// gives "'200 OK' status expected but '404 NotFound' received."
        /// </summary>
        public static void EnsureStatusCode([NotNull] this HttpResponseMessage message, HttpStatusCode expectedStatusCode)
        {
            Argument.RequireNotNull(message, nameof(message));

            if (message.StatusCode != expectedStatusCode)
                throw new HttpRequestException(
                    $"'{(int) expectedStatusCode} {expectedStatusCode}' status expected but '{(int) message.StatusCode} {message.StatusCode}' received.");
        }

        public static bool ContentNotModifiedSince([NotNull] this HttpResponseMessage responseMessage, DateTimeOffset? checkDateUtc)
        {
            Argument.RequireNotNull(responseMessage, nameof(responseMessage));

            var notModifiedStatused = responseMessage.StatusCode == HttpStatusCode.NotModified;

            var lastModified = responseMessage.Content.Headers.LastModified;
            // If either date is missing, only the 304 status can make the result true; equal
            // timestamps count as not modified.
            var lastModifiedCloseAsToCheckDate = lastModified.HasValue && checkDateUtc.HasValue && lastModified.Value <= checkDateUtc.Value;

            return notModifiedStatused || lastModifiedCloseAsToCheckDate;
        }
    }
}
