/*
 * Disposable view of an HTTP exchange: request headers and URI, status code and success flag,
 * header lookups and the ETag.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http.Headers;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    public interface IResponse : IDisposable
    {
        HttpRequestHeaders RequestHeaders { get; }
        Uri RequestUri { get; }
        HttpStatusCode StatusCode { get; }
        bool IsSuccessStatusCode { get; }

        void EnsureSuccessStatusCode();

        /// <summary>
        /// Response headers and content headers are looked up separately, each reporting success
        /// through a bool.
        /// </summary>
        bool TryGetResponseHeaderValues(string headerName, out IEnumerable<string> values);
        bool TryGetResponseContentHeaderValues(string headerName, out IEnumerable<string> values);

        IEnumerable<string> GetResponseHeaderValues(string headerName);

        string GetETag();
    }
}
