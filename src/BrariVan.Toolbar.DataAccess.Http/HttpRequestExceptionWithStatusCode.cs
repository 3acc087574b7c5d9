/*
 * An HttpRequestException that also carries the HTTP response status as a plain int, so callers
 * can branch on codes such as 401 or 404 after catching it.
 */
using System;
using System.Net.Http;

namespace BrariVan.Toolbar.DataAccess.Http
{
    public class HttpRequestExceptionWithStatusCode : HttpRequestException
    {
        public int ResponseStatusCode { get; }

        public HttpRequestExceptionWithStatusCode(string message,int responseStatusCode)
            : base(message)
        {
            ResponseStatusCode = responseStatusCode;
        }

        public HttpRequestExceptionWithStatusCode(string message, Exception inner, int responseStatusCode)
            : base(message, inner)
        {
            ResponseStatusCode = responseStatusCode;
        }

    }
}
