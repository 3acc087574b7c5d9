/*
 * Runs the shared user preferences client end to end against a local HttpListener, covering
 * snapshot creation and restore and the owner filter on snapshot lists. The constructor builds the
 * client stack from the data access's own parts: a ToolbarContext that points at the listener and
 * is logged in as "ann", an HttpClientFactory over a shared CookieCache, and the snapshot and
 * preferences service clients on top of it. Serve runs a background loop that records every
 * request as "METHOD path body" and answers with JSON chosen by a callback. Each test therefore
 * checks both the client's results and the exact order of its calls. A second class checks the
 * server certificate validator as resolved from an Autofac container.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Autofac;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.DataAccess.Certificates;
using BrariVan.Toolbar.DataAccess.Http.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.DataAccess.Http.UserPreferencesService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.Configuration.Locations;
using BrariVan.Toolbar.Foundation.MISService;
using BrariVan.Toolbar.Foundation.Security;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Newtonsoft.Json.Linq;
using Xunit;
using JsonSerializer = BrariVan.Toolbar.Foundation.Serialization.JsonSerializer;

namespace BrariVan.Tests.DataAccess
{
    // The shared preference snapshots over the snapshot and preferences clients, all made by the
    // data access's own HTTP client factory, whose certificate exceptions are the server
    // certificate validator, against a listener on 127.0.0.1.
    public class SharedPreferencesAndCertificateTests : IDisposable
    {
        /// <summary>
        /// One listener per test instance, started in the constructor and closed in Dispose.
        /// </summary>
        private readonly HttpListener _server;
        private readonly ToolbarContext _toolbarContext = new ToolbarContext();
        private readonly SharedUserPreferencesServiceClient _client;
        /// <summary>
        /// Written by the server loop on another thread and read by the test only after it awaits
        /// the server task; the lock guards each add.
        /// </summary>
        private readonly List<string> _requests = new List<string>();

        public SharedPreferencesAndCertificateTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            // Port 0 makes the operating system pick a free port; the probe is released so the
            // HttpListener can bind to it.
            var baseUri = new Uri($"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/");
            probe.Stop();
            _server = new HttpListener();
            _server.Prefixes.Add(baseUri.ToString());
            _server.Start();

            // Both address arguments are the listener's base URI, so the service calls the clients
            // make arrive at this listener.
            _toolbarContext.UpdateLocation(new LocationDetails("TEST", default(LocationTier), baseUri.ToString(), baseUri.ToString(), null, null));
            // Logs in as "ann" with a session that expires in an hour; the owner filter test
            // depends on this user name.
            _toolbarContext.LoggedIn(Session.CreateNew(IdentityProviderType.WebSSO, "<saml/>".ToSecureString(), "ann", LoginType.Password,
                false, false, false, WebSsoConnectionType.WebSSO, DateTimeOffset.UtcNow.AddHours(1), null));

            var cookieCache = new CookieCache();
            // Pass-through logging and an empty listener array keep only the retry, web request,
            // cookie and certificate parts in the handler chain.
            var httpClientFactory = new HttpClientFactory(new PassThroughLogging(), _toolbarContext, new RetryHandlerFactory(),
                new WebRequestHandlerFactory(cookieCache), new CookieUpdateHandlerFactory(new CommonCookieUpdater(cookieCache, new ICookieChangeListener[0])),
                () => new JsonSerializer(), new TestVersion(), new ServerCertificateValidator());
            _client = new SharedUserPreferencesServiceClient(new SnapshotServiceClient(httpClientFactory, new JsonSerializer(), _toolbarContext),
                new PreferencesServiceClientFactory(_toolbarContext, httpClientFactory), new PreferenceUpdateBuilder(), _toolbarContext);
        }

        public void Dispose() => _server.Close();

        /// <summary>
        /// Returns the inner handler unchanged, so the chain gets no logging step.
        /// </summary>
        private class PassThroughLogging : ILoggingHandlerFactory
        {
            public System.Net.Http.HttpMessageHandler Create(System.Net.Http.HttpMessageHandler innerHandler) => innerHandler;
        }

        /// <summary>
        /// Gives a fixed, non-development version, so the client factory has version data without
        /// reading the running assembly.
        /// </summary>
        private class TestVersion : IToolbarVersionProvider
        {
            public string Version => "1.0.0.1";
            public bool IsDevVersion => false;
            public Version AssemblyVersion => new Version(1, 0, 0, 1);
        }

        // Answers each request with what answer() makes of its method, path and body.
        private Task Serve(int requests, Func<string, string, string> answer)
        {
            // The loop runs on the thread pool, so Serve returns at once and the test can make its
            // calls while the listener answers them.
            return Task.Run(async () =>
            {
                for (var i = 0; i < requests; i++)
                {
                    var context = await _server.GetContextAsync();
                    string body;
                    // The whole body is read before answering; for a GET it is empty, so the
                    // recorded entry ends with a space.
                    using (var reader = new StreamReader(context.Request.InputStream))
                        body = reader.ReadToEnd();
                    // For example "GET /tbws/api/snapshots/7"; this key is both recorded and
                    // passed to the answer callback.
                    var request = context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery;
                    lock (_requests) _requests.Add(request + " " + body);
                    // The callback's text becomes the JSON body; a request it doesn't recognise
                    // gets an empty body.
                    var bytes = Encoding.UTF8.GetBytes(answer(request, body));
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
        }

        /// <summary>
        /// Snapshot content travels as Base64 of UTF-8 text, both in the server's answers and in
        /// the body the client posts.
        /// </summary>
        private static string Base64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

        [Fact]
        public async Task A_snapshot_keeps_the_preferences_under_its_path_and_restoring_writes_them_back()
        {
            const string preferences = "{\"columns\":3}";
            // Four requests are expected in this order: read the preferences, create the snapshot,
            // read snapshot 7, write the preferences back.
            var server = Serve(4, (request, body) =>
                request.StartsWith("GET /tbws/api/user/current/preferences") ? preferences
                : request.StartsWith("POST /tbws/api/snapshots") ? "{\"id\":7}"
                : request.StartsWith("GET /tbws/api/snapshots/7") ? "{\"id\":7,\"schema\":\"/Apps/Grid\",\"content\":\"" + Base64(preferences) + "\"}"
                : "");

            var id = await _client.CreateSnapshot("/Apps/Grid", "mine", true);
            await _client.RestoreSnapshot(id);
            await server;

            Assert.Equal(7, id);
            Assert.StartsWith("GET /tbws/api/user/current/preferences/Apps/Grid ", _requests[0]);
            // The recorded POST body follows the method and path prefix; its content field must
            // Base64-decode to the preferences that were read first.
            var created = JObject.Parse(_requests[1].Substring("POST /tbws/api/snapshots ".Length));
            Assert.Equal(preferences, Encoding.UTF8.GetString(Convert.FromBase64String((string)created["content"])));
            Assert.Equal("/Apps/Grid", (string)created["schema"]);
            Assert.StartsWith("GET /tbws/api/snapshots/7", _requests[2]);
            // The restore writes the decoded content verbatim, under the path taken from the
            // snapshot's schema.
            Assert.Equal("PUT /tbws/api/user/current/preferences/Apps/Grid " + preferences, _requests[3]);
        }

        [Fact]
        public async Task Only_the_users_own_snapshots_are_listed_when_asked()
        {
            // Both calls get the same two-snapshot list, so any narrowing has to come from the
            // client.
            var server = Serve(2, (request, body) =>
                "[{\"id\":7,\"schema\":\"/Apps/Grid\",\"owner\":\"ANN\",\"name\":\"a\"},{\"id\":8,\"schema\":\"/Apps/Grid\",\"owner\":\"bob\",\"name\":\"b\",\"shared\":true}]");

            var mine = await _client.GetSnapshots("/Apps/Grid", true);
            var all = await _client.GetSnapshots("/Apps/Grid", false);
            await server;

            // Only snapshot 7 is kept: its owner "ANN" matches the logged-in "ann" despite the
            // different case, and bob's snapshot is dropped.
            Assert.Equal(new long[] { 7 }, mine.Select(s => s.Id));
            Assert.Equal(new long[] { 7, 8 }, all.Select(s => s.Id));
            // The schema field maps to Path, and shared maps to Shared.
            Assert.Equal("/Apps/Grid", all[1].Path);
            Assert.True(all[1].Shared);
        }
    }

    // The server certificate validator as the container gives it under its interfaces.
    public class ServerCertificateValidatorTests
    {
        /// <summary>
        /// Base64 DER bytes of a certificate, passed as-is to the validation callback.
        /// </summary>
        private const string CertificateDer = "MIICDDCCAXWgAwIBAgIUAjqYesolZNIi5TYuVOynF07km7UwDQYJKoZIhvcNAQELBQAwFzEVMBMGA1UEAwwMdG9vbGJhci50ZXN0MCAXDTI2MTIxNDA1NDkwNloYDzIxMjYxMTIwMDU0OTA2WjAXMRUwEwYDVQQDDAx0b29sYmFyLnRlc3QwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBALQzM7hC6g9dE1xSD3fKAjsWmH3ymY4SJsOBac+UrGcgVjZXgsGUVJogQ++Lg3Vikmtj/gX3CyCHnV3i/7N+3FPOjMOSNsmKA6OQX+jH/rzsk24t/8dxkoZNOtvujAZO+XuipzXsAxAIAQACaPkpqJMPjhZcYOMaN9rT7y539gbjAgMBAAGjUzBRMB0GA1UdDgQWBBSH5bHo3yTrqdWNSTHSML1cxOT4sjAfBgNVHSMEGDAWgBSH5bHo3yTrqdWNSTHSML1cxOT4sjAPBgNVHRMBAf8EBTADAQH/MA0GCSqGSIb3DQEBCwUAA4GBACiWEV5YvffEWoLsvZ/0XC9BrqRILol2Rf8cjMkC/JpP2JkLn36mnPcv/J3/ehLR1C92xPEIR/at3PYjiVI80btpIRG/st+I5Fg6j/pzoZ7Y3Cfb2WzPd6Adw6hZpb//XhzzLB/aJ6wMtOn0Nvu4cKLzz732Qnq6L7Km4OWNJXym";

        [Fact]
        public void The_validator_registered_under_its_interfaces_reports_the_first_certificate_it_accepted()
        {
            var builder = new ContainerBuilder();
            // A single instance registered under all its interfaces means both resolutions below
            // return the same object; this lets a certificate accepted through one interface be
            // read back through the other.
            builder.RegisterType<ServerCertificateValidator>().AsImplementedInterfaces().SingleInstance();
            using (var container = builder.Build())
            {
                var connected = container.Resolve<IConnectedCertificateProvider>();
                // Before any certificate has been accepted, asking for the connected certificate
                // throws.
                Assert.Throws<InvalidOperationException>(() => connected.GetConnectedCertificate());

                var certificate = new X509Certificate2(Convert.FromBase64String(CertificateDer));
                // The callback gets a null sender, an empty chain and no policy errors, and it
                // accepts the certificate.
                Assert.True(container.Resolve<IServerCertificateValidator>().ServerCertificateValidationCallback(null, certificate, new X509Chain(), SslPolicyErrors.None));

                // After acceptance, the provider returns that same certificate, identified by its
                // thumbprint and issuer.
                Assert.Equal("C8FA93A8E3536E83C12A767A4068F12FAE301F31", connected.GetConnectedCertificate().Thumbprint);
                Assert.Equal("CN=toolbar.test", connected.GetConnectedCertificate().Issuer);
            }
        }
    }
}
