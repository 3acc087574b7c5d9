using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.DataAccess.ClientDiagnostics;
using BrariVan.Toolbar.DataAccess.Http.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Http.EntitlementsService;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.DataAccess.Http.MeasureLatencyService;
using BrariVan.Toolbar.DataAccess.Http.MyAppsService;
using BrariVan.Toolbar.DataAccess.Http.TestConnection;
using BrariVan.Toolbar.DataAccess.Http.UserActionsService;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.DataAccess.TestConnection;
using BrariVan.Toolbar.DataAccess.UserActionsService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.Configuration.Locations;
using BrariVan.Toolbar.Foundation.FileCache;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.MISService;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Xunit;
using JsonSerializer = BrariVan.Toolbar.Foundation.Serialization.JsonSerializer;

namespace BrariVan.Tests.DataAccess
{
    // My apps, user actions, the connectivity checker, the identity provider lookup and the
    // latency ping, each made by the data access's own HTTP client factory against a listener on
    // 127.0.0.1 that answers from the request it got.
    public class DataAccessClientTests : IDisposable
    {
        private readonly HttpListener _server;
        private readonly Uri _baseUri;
        private readonly ToolbarContext _toolbarContext = new ToolbarContext();
        private readonly HttpClientFactory _httpClientFactory;
        private readonly List<string> _requests = new List<string>();
        private Func<HttpListenerRequest, string, (int status, string body, Action<HttpListenerResponse> headers)> _answer;

        public DataAccessClientTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _baseUri = new Uri($"http://127.0.0.1:{port}/");
            _server = new HttpListener();
            _server.Prefixes.Add(_baseUri.ToString());
            _server.Start();
            Task.Run(Serve);

            _toolbarContext.UpdateLocation(new LocationDetails("TEST", default(LocationTier), _baseUri.ToString(), _baseUri.ToString(), null, null));
            var cookieCache = new CookieCache();
            _httpClientFactory = new HttpClientFactory(new PassThroughLogging(), _toolbarContext, new RetryHandlerFactory(),
                new WebRequestHandlerFactory(cookieCache), new CookieUpdateHandlerFactory(new CommonCookieUpdater(cookieCache, new ICookieChangeListener[0])),
                () => new JsonSerializer(), new TestVersion(), new NoCertificateExceptions());
        }

        public void Dispose() => _server.Close();

        // Answers every request with what _answer makes of its method, path, headers and body.
        private async Task Serve()
        {
            while (_server.IsListening)
            {
                HttpListenerContext context;
                try { context = await _server.GetContextAsync(); }
                catch (Exception) { return; }
                string body;
                using (var reader = new StreamReader(context.Request.InputStream))
                    body = reader.ReadToEnd();
                lock (_requests) _requests.Add(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + (body.Length > 0 ? " " + body : ""));
                var (status, text, headers) = _answer(context.Request, body);
                context.Response.StatusCode = status;
                headers?.Invoke(context.Response);
                var bytes = Encoding.UTF8.GetBytes(text ?? "");
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private class PassThroughLogging : ILoggingHandlerFactory
        {
            public System.Net.Http.HttpMessageHandler Create(System.Net.Http.HttpMessageHandler innerHandler) => innerHandler;
        }

        private class TestVersion : IToolbarVersionProvider
        {
            public string Version => "1.0.0.1";
            public bool IsDevVersion => false;
            public Version AssemblyVersion => new Version(1, 0, 0, 1);
        }

        private class NoCertificateExceptions : ICertificateValidatorExceptions
        {
            public void IgnoreCertificateValidation(System.Net.Http.HttpRequestMessage request) { }
            public void ThrowStopOnHandshake(System.Net.Http.HttpRequestMessage request) { }
        }

        private class MemoryAppsCache : IMyAppsDiskCache
        {
            public string Content;
            public bool IsLocalCacheAvailable() => Content != null;
            public Task<IAppsDto> LoadAppsFromLocalStorage() => throw new NotSupportedException();
            public void UpdateMyAppsCache(string content) => Content = content;
        }

        private class NoPendingActions : IPendingActionsListener
        {
            public Task HasPendingActions() => Task.FromResult(0);
        }

        private class MemoryFiles : IFileStorageFactory, IFileStorage
        {
            public string Content;
            public IFileStorage Create(string filePath) => this;
            public void Store(string content) => Content = content;
            public string Load() => Content;
            public void Remove() => Content = null;
        }

        private void SignIn(string user)
        {
            var saml = new System.Security.SecureString();
            foreach (var c in "<saml/>") saml.AppendChar(c);
            _toolbarContext.LoggedIn(Session.CreateNew(IdentityProviderType.WebSSO, saml, user, LoginType.Password,
                false, false, false, WebSsoConnectionType.WebSSO, DateTimeOffset.UtcNow.AddHours(1), null));
        }

        private static string App(int id, string key, string technology) =>
            "{\"appId\":" + id + ",\"application\":{\"appGeneral\":{\"applicationKey\":\"" + key + "\"" + (technology == null ? "" : ",\"technology\":\"" + technology + "\"") + "}}}";

        [Fact]
        public async Task My_apps_keep_the_supported_technologies_and_a_known_tag_gets_not_modified()
        {
            SignIn("ann");
            var cache = new MemoryAppsCache();
            var client = new MyAppsServiceClient(_httpClientFactory, new JsonSerializer(), new NoPendingActions(), cache, _toolbarContext);
            var body = "{\"location\":\"EU\",\"myApps\":[" + App(1, "java-app", "Java") + "," + App(2, "tile-app", "Tile") + "," + App(3, "plain-app", null) + "]}";
            _answer = (request, content) => request.Headers["If-None-Match"] == "\"v1\""
                ? (304, null, null)
                : (200, body, r => r.Headers.Add("ETag", "\"v1\""));

            var apps = await client.GetAppsIfModified(null, null, TimeSpan.FromSeconds(10));
            var again = await client.GetAppsIfModified(null, apps.EntityTag, TimeSpan.FromSeconds(10));

            Assert.Equal(new[] { "java-app", "plain-app" }, apps.AppDetails.Select(a => a.Application.GeneralDetails.AppKey));
            Assert.Equal("EU", apps.ConnectedLocationName);
            Assert.Equal("\"v1\"", apps.EntityTag);
            Assert.Equal(body, cache.Content);
            Assert.Null(again);
            Assert.All(_requests, r => Assert.StartsWith("GET /tbws/api/user/current/TOOLBAR_WIN/apps", r));
        }

        [Fact]
        public async Task My_apps_are_not_asked_for_before_sign_in()
        {
            var client = new MyAppsServiceClient(_httpClientFactory, new JsonSerializer(), new NoPendingActions(), new MemoryAppsCache(), _toolbarContext);
            await Assert.ThrowsAsync<System.Security.Authentication.AuthenticationException>(() => client.GetAppsIfModified(null, null, TimeSpan.FromSeconds(1)));
            Assert.Empty(_requests);
        }

        [Fact]
        public async Task An_entitlements_answer_that_cannot_be_read_leaves_the_cached_entitlements_for_safe_mode()
        {
            SignIn("ann");
            var entryAssembly = new EntryAssemblyProvider(typeof(ToolbarDirectoriesProvider).Assembly);
            var client = new EntitlementsServiceClient(_toolbarContext, _toolbarContext, _httpClientFactory, new MemoryFiles(),
                new ToolbarDirectoriesProvider(new PathService(entryAssembly), entryAssembly), new JsonSerializer());
            var body = "{\"data\":{\"1\":{\"alias\":\"am_use_multi_machine_interop\"}}}";
            _answer = (request, content) => (200, body, null);
            await client.GetEntitlements("AppMarket");

            body = "<html>maintenance</html>";
            var entitlements = await client.GetEntitlements("AppMarket");

            Assert.Equal("am_use_multi_machine_interop", Assert.Single(entitlements).Alias);
        }

        [Fact]
        public async Task User_actions_are_read_from_the_server_and_their_outcome_is_posted_under_its_status()
        {
            _answer = (request, content) => request.HttpMethod == "GET"
                ? (200, "<actions><action id=\"7\" action=\"SEND_LOGS\"><parameters>all</parameters></action><action id=\"8\" action=\"CLOSE_TOOLBAR\" /><other /></actions>", null)
                : (200, "", null);
            var client = new UserActionsServiceClient(_httpClientFactory, new UserActionsXmlDeserializer());

            var actions = await client.GetUserActions();
            await client.UpdateUserActionStatus(7, UserActionStatus.PartiallyFailed, "one log missing");
            await client.UpdateUserActionStatus(8, UserActionStatus.Success);

            Assert.Equal(new[] { "7 SEND_LOGS all", "8 CLOSE_TOOLBAR " }, actions.UserActions.Select(a => $"{a.Id} {a.UserActionType} {a.Parameters}"));
            Assert.Equal(new[]
            {
                "GET /appmarket/tbws/current/actions",
                "POST /appmarket/tbws/current/actions/7/PARTIALLY_FAILED one log missing",
                "POST /appmarket/tbws/current/actions/8/COMPLETED",
            }, _requests);
        }

        [Fact]
        public async Task A_reached_server_counts_as_connected_but_only_a_success_status_counts_as_accessible()
        {
            _answer = (request, content) => (request.Url.AbsolutePath == "/missing" ? 404 : request.Url.AbsolutePath == "/broken" ? 500 : 200, "", null);
            var service = new CheckConnectivityService(_httpClientFactory, null);
            Task<ConnectionResult> Connect(string path) => service.CheckConnectivitySafe(_baseUri + path, null, CheckConnectivityMethod.Get, CancellationToken.None);
            Task<ConnectionResult> Access(string path) => service.CheckAccessibilitySafe(_baseUri + path, null, CheckConnectivityMethod.Head, CancellationToken.None);

            Assert.Equal(ConnectionResultType.Success, (await Connect("ok")).Result);
            Assert.Equal(ConnectionResultType.Success, (await Connect("missing")).Result);
            Assert.Equal(ConnectionResultType.BadResponse, (await Access("missing")).Result);
            var broken = await Access("broken");
            Assert.Equal(ConnectionResultType.BadResponse, broken.Result);
            Assert.Equal("Response code: 500", broken.UserMessage);
            Assert.Equal(ConnectionResultType.Exception, (await service.CheckConnectivitySafe("not a url", null, CheckConnectivityMethod.Get, CancellationToken.None)).Result);
        }

        [Fact]
        public async Task The_identity_provider_is_CIDP_only_when_the_feature_answers_true_and_unknown_when_the_call_fails()
        {
            var answers = new Queue<(int, string)>(new[] { (200, "\"TRUE\""), (200, "\"false\""), (503, "") });
            _answer = (request, content) => { var (status, text) = answers.Dequeue(); return (status, text, null); };
            var client = new IdentityProviderServiceClient(_httpClientFactory, _toolbarContext);

            Assert.Equal(IdentityProviderType.CIDP, await client.GetAssignedIdentityProvider("ann"));
            Assert.Equal(IdentityProviderType.WebSSO, await client.GetAssignedIdentityProvider("ann"));
            Assert.Null(await client.GetAssignedIdentityProvider("ann"));
            Assert.Equal("PUT /tbws/api/public/feature/cidp.toolbar.ext/context {\"previous-username\": \"ann\"}", _requests[0]);
        }

        [Fact]
        public async Task A_latency_ping_is_one_head_request_and_a_failing_status_throws()
        {
            var status = 200;
            _answer = (request, content) => (status, "", null);
            var client = new MeasureLatencyServiceClient(_httpClientFactory);

            await client.PingAsync();
            status = 502;
            await Assert.ThrowsAnyAsync<Exception>(() => client.PingAsync());

            Assert.Equal(new[] { "HEAD " + MeasureLatencyServiceClient.ResourceName, "HEAD " + MeasureLatencyServiceClient.ResourceName }, _requests);
        }
    }
}
