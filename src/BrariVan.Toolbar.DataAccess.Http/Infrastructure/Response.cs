/*
 * Wraps an HttpResponseMessage and exposes its status, headers and originating request through
 * IResponse. The wrapper owns the message and disposes it in Dispose.
 */
using BrariVan.Toolbar.Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    public class Response : IDisposable, IResponse
    {
        public Response(HttpResponseMessage httpResponseMessage)
        {
            _httpResponseMessage = httpResponseMessage;
        }

        public void Dispose()
        {
            _httpResponseMessage.Dispose();
        }

        public void EnsureSuccessStatusCode()
        {
            _httpResponseMessage.EnsureSuccessStatusCode();
        }

        public HttpRequestHeaders RequestHeaders
        {
            // Depends on the wrapped message having its RequestMessage set; RequestUri below has
            // the same requirement.
            get { return _httpResponseMessage.RequestMessage.Headers; }
        }

        public bool TryGetResponseHeaderValues(string headerName, out IEnumerable<string> values)
        {
            return _httpResponseMessage.Headers.TryGetValues(headerName, out values);
        }

        public IEnumerable<string> GetResponseHeaderValues(string headerName)
        {
            // Unlike TryGetResponseHeaderValues, this throws when the header is absent.
            return _httpResponseMessage.Headers.GetValues(headerName);
        }

        public string GetETag()
        {
            IEnumerable<string> values;
            if (!TryGetResponseHeaderValues("ETag", out values))
                return null;

            // Returns the first ETag value, or null when the response has no ETag header.
            return values.FirstOrDefault();
        }

        public bool TryGetResponseContentHeaderValues(string headerName, out IEnumerable<string> values)
        {
            // Searches the content headers, such as Content-Type, which are kept apart from the
            // response headers read by the methods above.
            return _httpResponseMessage.Content.Headers.TryGetValues(headerName, out values);
        }

        public Uri RequestUri
        {
            get { return _httpResponseMessage.RequestMessage.RequestUri; }
        }

        public HttpStatusCode StatusCode
        {
            get { return _httpResponseMessage.StatusCode; }
        }
        
        public bool IsSuccessStatusCode
        {
            get { return _httpResponseMessage.IsSuccessStatusCode; }
        }

        private readonly HttpResponseMessage _httpResponseMessage;
    }
}
