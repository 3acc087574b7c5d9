/*
 * Checks that a cookie set by one server response reaches every HTTP client built from the shared
 * handler factories, and that change listeners hear of it once. Even a client given its own cookie
 * container gets it. A local HttpListener sends back each request's Cookie header as the response
 * body, so the test reads what each client sent from the text it receives. Both clients wrap a web
 * request handler in the cookie update handler. Both factories share one CookieCache, which the
 * final assertions inspect after the server task has handled its three requests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using Xunit;

namespace BrariVan.Tests.DataAccess
{
    // The cookie handling every HTTP client of the data access gets from its handler chain.
    public class SharedCookieTests
    {
        /// <summary>
        /// Keeps every cookie passed to CookieChanged in arrival order, so the test can check how
        /// many change notifications came and with which name and value.
        /// </summary>
        private class RecordingListener : ICookieChangeListener
        {
            public readonly List<Cookie> Changed = new List<Cookie>();
            public void CookieChanged(Cookie newCookie) => Changed.Add(newCookie);
        }

        // Answers each request with the Cookie header it carried; a request to /login also sets
        // the session cookie.
        private static async Task Serve(HttpListener listener, int requests)
        {
            // Handles exactly the given number of requests and then completes, so waiting on the
            // task shows that every expected request arrived.
            for (var i = 0; i < requests; i++)
            {
                var context = await listener.GetContextAsync();
                // A request without a Cookie header sends back an empty body; this is how the
                // first assertion sees that the login request carried no cookie.
                var received = context.Request.Headers["Cookie"] ?? "";
                if (context.Request.Url.AbsolutePath == "/login")
                {
                    // The session value is "s-" plus the user query value, so login?user=ann
                    // yields JSESSIONID=s-ann.
                    context.Response.Headers.Add("Set-Cookie", "JSESSIONID=s-" + context.Request.QueryString["user"] + "; Path=/");
                }
                var body = Encoding.UTF8.GetBytes(received);
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private static HttpListener StartListener(out Uri baseUri)
        {
            // Binding to port 0 lets the operating system choose a free port; the probe is stopped
            // at once so HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            baseUri = new Uri($"http://127.0.0.1:{port}/");
            var listener = new HttpListener();
            listener.Prefixes.Add(baseUri.ToString());
            listener.Start();
            return listener;
        }

        [Fact]
        public async Task A_cookie_a_server_sets_is_shared_with_every_client_and_its_listeners()
        {
            var cookieCache = new CookieCache();
            var listener = new RecordingListener();
            var cookieUpdates = new CookieUpdateHandlerFactory(new CommonCookieUpdater(cookieCache, new[] { listener }));
            var handlers = new WebRequestHandlerFactory(cookieCache);

            var server = StartListener(out var baseUri);
            try
            {
                // Started before the first request so the listener is already waiting for
                // contexts; it is checked for completion after the clients are disposed.
                var serving = Serve(server, 3);
                // The first client gets its own CookieContainer, so the cookie the second client
                // sends can only come through the shared CookieCache and the update handler.
                var separateJar = new CookieContainer();
                using (var first = new HttpClient(cookieUpdates.Create(handlers.Create(null, true, separateJar))) { Timeout = TimeSpan.FromSeconds(10) })
                using (var second = new HttpClient(cookieUpdates.Create(handlers.Create(null, true))) { Timeout = TimeSpan.FromSeconds(10) })
                {
                    Assert.Equal("", await first.GetStringAsync(new Uri(baseUri, "login?user=ann")));
                    // The first client's second request carries the cookie the login response set.
                    Assert.Equal("JSESSIONID=s-ann", await first.GetStringAsync(new Uri(baseUri, "tbws/api/apps")));
                    // The second client never called login, yet it sends the same session cookie.
                    Assert.Equal("JSESSIONID=s-ann", await second.GetStringAsync(new Uri(baseUri, "server/prefs")));
                }
                Assert.True(serving.Wait(TimeSpan.FromSeconds(10)));
            }
            finally
            {
                server.Close();
            }

            // A lookup for a different path still finds the cookie because the server set it with
            // Path=/.
            Assert.Equal("s-ann", cookieCache.GetCookies(new Uri(baseUri, "any")).Cast<Cookie>().Single(c => c.Name == "JSESSIONID").Value);
            // Exactly one notification arrives, although the cookie is sent twice more after the
            // login response.
            Assert.Equal(new[] { "JSESSIONID=s-ann" }, listener.Changed.Select(c => c.Name + "=" + c.Value));
        }
    }
}
