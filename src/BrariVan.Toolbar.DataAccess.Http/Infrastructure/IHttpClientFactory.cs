using System;
using System.Net;
using System.Net.Http.Headers;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    /// <summary>
    /// Creates HTTP client facades. The overloads differ in proxy, base address and cookie source.
    /// </summary>
    public interface IHttpClientFactory
    {
        /// <summary>
        /// Creates the specified keep alive. Uses default proxy.
        /// </summary>
        /// <param name="keepAlive">if set to <c>true</c> [keep alive].</param>
        /// <param name="requestTimeout">The request timeout.</param>
        /// <param name="retryOnFail">if set to <c>true</c> [retry on fail].</param>
        /// <param name="allowAutoRedirect">if set to <c>true</c> [allow automatic redirect].</param>
        /// <param name="overrideCookieContainer">Override default cookie container with the specified argument. If
        /// null, default cookie container will be used.</param>
        /// <param name="sessionId">The WebEx session ID to store cookies for.</param>
        /// <returns># A HTTP client facade.</returns>
        IHttpClientFacade Create(bool keepAlive, TimeSpan requestTimeout, bool retryOnFail, bool allowAutoRedirect = true,
            CookieContainer overrideCookieContainer = null, string sessionId = null);

        /// <summary>
        /// Creates the specified proxy.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <param name="keepAlive">if set to <c>true</c> [keep alive].</param>
        /// <param name="requestTimeout">The request timeout.</param>
        /// <param name="retryOnFail">if set to <c>true</c> [retry on fail].</param>
        /// <param name="allowAutoRedirect">if set to <c>true</c> [allow automatic redirect].</param>
        /// <returns>A HTTP client facade.</returns>
        IHttpClientFacade Create(IWebProxy proxy, bool keepAlive, TimeSpan requestTimeout, bool retryOnFail, bool allowAutoRedirect = true);

        /// <summary>
        /// Creates a new instance of <see cref="IHttpClientFacade"/>.
        /// </summary>
        /// <param name="baseAddress">Base URI for all HTTP calls made.</param>
        /// <param name="keepAlive">If true, the connection will be kept alive after a call has been made.</param>
        /// <param name="requestTimeout">The maximum amount of time a request can take before timing out.</param>
        /// <param name="retryOnFail">If true, request will be automatically retried in case of error.</param>
        /// <param name="allowAutoRedirect">If true, automatic redirects will be allowed.</param>
        /// <param name="defaultHeadersSetup">Action used to setup default headers for every request</param>
        /// <param name="overrideCookieContainer">Override default cookie container with the specified argument. If
        /// null, default cookie container will be used.</param>
        /// <returns>An instance of <see cref="IHttpClientFacade"/>.</returns>
        IHttpClientFacade Create(Uri baseAddress, bool keepAlive, TimeSpan requestTimeout, bool retryOnFail,
            bool allowAutoRedirect = true, Action<HttpRequestHeaders> defaultHeadersSetup = null,
            CookieContainer overrideCookieContainer = null);
    }
}
