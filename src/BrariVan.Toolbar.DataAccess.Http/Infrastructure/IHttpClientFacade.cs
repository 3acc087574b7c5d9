/*
 * Disposable facade over an HTTP client offering HEAD, PUT, POST, DELETE and GET calls. HEAD
 * returns a plain IResponse, while PUT, POST, DELETE and GET return IPutResponse, IPostResponse,
 * IDeleteResponse and IGetResponse; GetStringAsync yields only the body text. Many calls take an
 * optional callback that sets request headers, and several accept a cancellation token. It also
 * has a HEAD variant named for ignoring certificates and a handshake check for a URI.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    public interface IHttpClientFacade : IDisposable
    {
        Task<IResponse> HeadAsync(Uri requestUri, CancellationToken cancellationToken = default(CancellationToken));
        Task<IResponse> HeadIgnoreCertificateAsync(Uri uri, CancellationToken cancellationToken = default(CancellationToken));
        Task<IPutResponse> PutAsync(Uri requestUri, Action<HttpRequestHeaders> setHeaders = null);
        Task<IPutResponse> PutJsonAsync(Uri requestUri, string json, Action<HttpRequestHeaders> setHeaders = null);
        Task<IPutResponse> PutAsJsonAsync<T>(Uri requestUri, T data);
        Task<IPostResponse> PostAsJsonSecurely<T>(Uri requestUri, T data, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// The default waits for the whole content; ResponseHeadersRead completes once headers
        /// arrive.
        /// </summary>
        Task<IPostResponse> PostJsonAsync(Uri requestUri, string json, HttpCompletionOption httpCompletionOption = HttpCompletionOption.ResponseContentRead, CancellationToken cancellationToken = default(CancellationToken), Action<HttpRequestHeaders> setHeaders = null);
        Task<IPostResponse> PostAsync(Uri requestUri, byte[] content);
        Task<IPostResponse> PostAsync(Uri requestUri, string stringContent = null);
        Task<IPostResponse> PostAsync(Uri requestUri, Action<HttpRequestHeaders> setHeaders, string stringContent = null);
        Task<IPostResponse> PostAsync(Uri requestUri, Action<HttpRequestHeaders> setHeaders, byte[] content);
        Task<IPostResponse> PostXmlAsync(Uri requestUri, string xmlContent, CancellationToken cancellationToken = default(CancellationToken));
        Task<IPostResponse> PostXmlAsync(Uri requestUri, MemoryStream xmlContent, int bufferSize = 1024, CancellationToken cancellationToken = default(CancellationToken));
        Task<IPostResponse> PostFormDataAsync(Uri requestUri, Dictionary<string, string> formData);
        /// <summary>
        /// Counterpart of PostFormDataAsync whose form fields are not URL-encoded.
        /// </summary>
        Task<IPostResponse> PostNonUrlEncodedFormDataAsync(Uri requestUri, Dictionary<string, string> formData);
        Task<IDeleteResponse> DeleteAsync(Uri requestUri);
        Task<string> GetStringAsync(Uri requestUri, CancellationToken cancellationToken = default(CancellationToken));
        Task<IGetResponse> GetAsync(Uri requestUri, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// This GET overload has no defaults for completion option or header callback, so callers
        /// choose both.
        /// </summary>
        Task<IGetResponse> GetAsync(Uri requestUri, HttpCompletionOption httpCompletionOption, Action<HttpRequestHeaders> setHeaders, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Unlike the other members, this one requires a cancellation token and returns no
        /// response.
        /// </summary>
        Task EnsureHandshakeHappened(Uri uri, CancellationToken cancellationToken);
    }
}
