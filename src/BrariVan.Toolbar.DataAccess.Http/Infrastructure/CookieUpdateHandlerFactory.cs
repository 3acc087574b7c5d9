/*
 * Wraps an HTTP handler so that cookies set by any response also reach a shared cookie updater.
 * The factory gives each inner handler its own CookieUpdateHandler. After the inner handler
 * returns, every Set-Cookie header is parsed against the request's address. The resulting cookies
 * are handed over in one call, and the response itself is passed back unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    internal class CookieUpdateHandlerFactory : ICookieUpdateHandlerFactory
    {
        private readonly ICommonCookieUpdater _commonCookieUpdater;

        public CookieUpdateHandlerFactory(ICommonCookieUpdater commonCookieUpdater)
        {
            _commonCookieUpdater = commonCookieUpdater;
        }

        public HttpMessageHandler Create(HttpMessageHandler handler)
        {
            return new CookieUpdateHandler(handler, _commonCookieUpdater);
        }

        /// <summary>
        /// Hands the cookies of every response's Set-Cookie headers to the common cookie updater,
        /// whichever cookie container the inner handler uses.
        /// </summary>
        private class CookieUpdateHandler : DelegatingHandler
        {
            private static readonly ILog Log = LogManager.GetLogger<CookieUpdateHandler>();
            private readonly ICommonCookieUpdater _commonCookieUpdater;

            public CookieUpdateHandler(HttpMessageHandler innerHandler, ICommonCookieUpdater commonCookieUpdater) : base(innerHandler)
            {
                _commonCookieUpdater = commonCookieUpdater;
            }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var response = await base.SendAsync(request, cancellationToken);
                if (response.Headers.TryGetValues("Set-Cookie", out var setCookieHeaders))
                {
                    // The response's own request URI is preferred, falling back to the request
                    // sent here.
                    var requestUri = response.RequestMessage?.RequestUri ?? request.RequestUri;
                    var cookies = setCookieHeaders.SelectMany(header => Parse(requestUri, header)).ToArray();
                    // The updater is called only when at least one cookie survived parsing.
                    if (cookies.Length > 0)
                    {
                        _commonCookieUpdater.UpdateCookies(cookies);
                    }
                }
                return response;
            }

            /// <summary>
            /// A cookie the request's address may not set is left out, as the inner handler leaves it.
            /// </summary>
            private static IEnumerable<Cookie> Parse(Uri requestUri, string setCookieHeader)
            {
                // A fresh container per header applies CookieContainer's domain and path checks
                // without touching any container the inner handler owns.
                var container = new CookieContainer();
                try
                {
                    container.SetCookies(requestUri, setCookieHeader);
                }
                catch (CookieException e)
                {
                    // Only the address up to its path is logged, leaving the query string out.
                    Log.Warn($"Ignoring a cookie from {requestUri.GetLeftPart(UriPartial.Path)}", e);
                    return Enumerable.Empty<Cookie>();
                }
                // The container returns only cookies whose path matches the URI it is asked about.
                // It is therefore queried at the cookie's own Path when one is given, and
                // otherwise at the request's path. For a request to /a/b with "sid=1; Path=/", the
                // container is queried at / and returns sid.
                return container.GetCookies(new Uri(requestUri, PathOf(setCookieHeader) ?? requestUri.AbsolutePath)).Cast<Cookie>();
            }

            private static string PathOf(string setCookieHeader)
            {
                // Finds the first Path attribute, matched case-insensitively, whose value starts
                // with "/". Other values are ignored, and null means no usable path.
                return setCookieHeader.Split(';')
                    .Select(part => part.Trim())
                    .Where(part => part.StartsWith("path=", StringComparison.OrdinalIgnoreCase))
                    .Select(part => part.Substring("path=".Length))
                    .FirstOrDefault(path => path.StartsWith("/"));
            }
        }
    }
}
