/*
 * Runs the data access HTTP clients end to end against an HttpListener on a free loopback port.
 * The factory is built from real retry, request and cookie handlers, with fixed version,
 * pass-through logging and no-op certificate hooks. Serve answers a set number of requests from a
 * callback and records each method, path and body under a lock. Every test waits on Serve's task
 * before comparing that record. Together they cover autopush batching and sign-in gating, snapshot
 * create, read and retry, the CTSESSION transparent login, and the web SSO answer parser.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.AuthSystems;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Http.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Tbws;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.DataAccess.Http.MISService.Autopush;
using BrariVan.Toolbar.DataAccess.Http.UserPreferencesService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Configuration.Locations;
using BrariVan.Toolbar.Foundation.MISService;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Newtonsoft.Json.Linq;
using Xunit;
using JsonSerializer = BrariVan.Toolbar.Foundation.Serialization.JsonSerializer;

namespace BrariVan.Tests.DataAccess
{
    // The autopush analytics, snapshot and transparent sign-in clients and the web SSO answer parser, made by the data access's own HTTP client
    // factory against a listener on 127.0.0.1 that answers from the request it got.
    public class AutopushSnapshotAndSignInClientTests : IDisposable
    {
        /// <summary>
        /// Written from the listener task and read by the test only after it has waited on that
        /// task. The lock in Serve guards the appends.
        /// </summary>
        private readonly HttpListener _server;
        private readonly ToolbarContext _toolbarContext = new ToolbarContext();
        private readonly HttpClientFactory _httpClientFactory;
        private readonly List<string> _requests = new List<string>();
        private readonly List<string> _bodies = new List<string>();

        /// <summary>
        /// Binding a TcpListener to port 0 makes the system pick a free port. It is released at
        /// once and the HttpListener then starts on it.
        /// </summary>
        public AutopushSnapshotAndSignInClientTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var baseUri = new Uri($"http://127.0.0.1:{port}/");
            _server = new HttpListener();
            _server.Prefixes.Add(baseUri.ToString());
            _server.Start();

            // Both service base addresses of the location point at the listener, so every client
            // the factory builds talks to it.
            _toolbarContext.UpdateLocation(new LocationDetails("TEST", default(LocationTier), baseUri.ToString(), baseUri.ToString(), null, null));
            var cookieCache = new CookieCache();
            // The retry handler here is the factory's real one, so the attempt counts the listener
            // sees come from its retry rules.
            _httpClientFactory = new HttpClientFactory(new PassThroughLogging(), _toolbarContext, new RetryHandlerFactory(),
                new WebRequestHandlerFactory(cookieCache), new CookieUpdateHandlerFactory(new CommonCookieUpdater(cookieCache, new ICookieChangeListener[0])),
                () => new JsonSerializer(), new TestVersion(), new NoCertificateExceptions());
        }

        /// <summary>
        /// xUnit calls Dispose after each test, which closes that test's listener.
        /// </summary>
        public void Dispose() => _server.Close();

        private class PassThroughLogging : ILoggingHandlerFactory
        {
            /// <summary>
            /// Returns the inner handler unchanged, so no logging layer sits in the pipeline.
            /// </summary>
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

        /// <summary>
        /// Handles exactly requests calls one after another and then completes. Each test sizes it
        /// to the calls it expects, and waits with a timeout so a missing call fails instead of
        /// hanging.
        /// </summary>
        private Task Serve(int requests, Func<HttpListenerRequest, string, (int status, string body)> answer, Action<HttpListenerResponse> headers = null)
        {
            return Task.Run(async () =>
            {
                for (var i = 0; i < requests; i++)
                {
                    var context = await _server.GetContextAsync();
                    string body;
                    // The whole body is read before answer runs, so the callback receives it as
                    // text.
                    using (var reader = new StreamReader(context.Request.InputStream))
                        body = reader.ReadToEnd();
                    lock (_requests)
                    {
                        _requests.Add(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery);
                        _bodies.Add(body);
                    }
                    // The request is already recorded when answer runs. Headers are added after
                    // the status but before any body bytes are written, since output starts the
                    // response.
                    var (status, text) = answer(context.Request, body);
                    context.Response.StatusCode = status;
                    headers?.Invoke(context.Response);
                    // A null body is sent as an empty, zero-length response.
                    var bytes = Encoding.UTF8.GetBytes(text ?? "");
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
        }

        /// <summary>
        /// Marks the shared context as signed in with a one-hour WebSSO session and a fixed SAML
        /// string. The clients need this session before they send signed-in calls, as the tests
        /// show.
        /// </summary>
        private void SignIn(string user)
        {
            var saml = new System.Security.SecureString();
            foreach (var c in "<saml/>") saml.AppendChar(c);
            _toolbarContext.LoggedIn(Session.CreateNew(IdentityProviderType.WebSSO, saml, user, LoginType.Password,
                false, false, false, WebSsoConnectionType.WebSSO, DateTimeOffset.UtcNow.AddHours(1), null));
        }

        private AutopushAnalyticServiceClient Autopush() =>
            new AutopushAnalyticServiceClient(_httpClientFactory, _toolbarContext, new JsonSerializer(), new TestVersion());

        [Fact]
        public async Task Events_wait_for_sign_in_then_go_as_one_batch_retried_until_the_server_takes_it()
        {
            var attempts = 0;
            // The first POST gets 500 and the second gets 200, so the listener ends only after the
            // batch has been sent twice.
            var serving = Serve(2, (request, body) => (++attempts == 1 ? 500 : 200, ""));
            var client = Autopush();

            client.EnqueueEventPublish(ProbeAuthSystemEvent.Create("WebSSO", true));
            await client.FlushEvents();
            // Before sign-in the flush sends nothing, yet the event is kept: it later appears
            // first in the batch.
            Assert.Empty(_requests);

            SignIn("ann");
            client.EnqueueEventPublish("{\"et\":\"custom\"}");
            await client.FlushEvents();

            Assert.True(serving.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(new[] { "POST /api/events", "POST /api/events" }, _requests);
            // The retried body holds both events in enqueue order. The client fills in session id,
            // source, version and a fresh event id.
            var batch = JArray.Parse(_bodies[1]);
            Assert.Equal(2, batch.Count);
            Assert.Equal("tb_probe_auth_sys", (string)batch[0]["et"]);
            Assert.Equal(_toolbarContext.ToolbarSessionId.ToString("D"), (string)batch[0]["sid"]);
            Assert.Equal("TOOLBAR_NG", (string)batch[0]["src"]);
            Assert.Equal("1.0.0.1", (string)batch[0]["tv"]);
            Assert.True(Guid.TryParse((string)batch[0]["eid"], out _));
            Assert.Equal("custom", (string)batch[1]["et"]);
        }

        [Fact]
        public async Task Public_events_go_before_sign_in_and_only_those_the_public_api_allows()
        {
            // Only one public request is expected even though two events were queued.
            var serving = Serve(1, (request, body) => (200, ""));
            var client = Autopush();

            client.EnqueuePublicEventPublish(ProbeAuthSystemEvent.Create("WebSSO", false));
            client.EnqueuePublicEventPublish(FeatureUsageEvent.Create(FeatureCategories.Authentication, "Perform", "Direct Authentication"));
            await client.FlushEvents();

            Assert.True(serving.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(new[] { "POST /api/public/events" }, _requests);
            var batch = JArray.Parse(_bodies[0]);
            Assert.Single(batch);
            Assert.Equal("feat_use", (string)batch[0]["et"]);
            // Only the feature-usage event passes the public filter, and it carries a username
            // field.
            Assert.True(((JObject)batch[0]).ContainsKey(PublicAutopushEventFields.Username));
        }

        [Fact]
        public async Task A_snapshot_is_created_with_its_content_and_read_back_by_the_id_the_server_gave()
        {
            SignIn("ann");
            JObject stored = null;
            // The POST echoes its body back with an id and owner added, as the created record. A
            // GET returns that record only on the path built from the id, and 404 otherwise.
            var serving = Serve(2, (request, body) =>
            {
                if (request.HttpMethod == "POST")
                {
                    stored = JObject.Parse(body);
                    stored["id"] = 42;
                    stored["owner"] = "ann";
                    return (200, stored.ToString());
                }
                return request.Url.AbsolutePath == "/tbws/api/snapshots/" + stored["id"] ? (200, stored.ToString()) : (404, "");
            });
            var client = new SnapshotServiceClient(_httpClientFactory, new JsonSerializer(), _toolbarContext);

            // The content goes up as base64, which the read-back ContentBase64 confirms.
            var id = await client.CreateSnapshot(new byte[] { 1, 2, 3 }, "shared-layout-v2", "Morning", true);
            var snapshot = await client.GetSnapshot(id);

            Assert.True(serving.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(new[] { "POST /tbws/api/snapshots", "GET /tbws/api/snapshots/42" }, _requests);
            Assert.Equal(42, id);
            Assert.Equal(Convert.ToBase64String(new byte[] { 1, 2, 3 }), snapshot.ContentBase64);
            Assert.Equal("shared-layout-v2", snapshot.Schema);
            Assert.Equal("Morning", snapshot.Name);
            Assert.True(snapshot.Shared);
            Assert.Equal("ann", snapshot.Owner);
        }

        [Fact]
        public async Task Snapshots_are_refused_before_sign_in_and_a_failing_server_is_retried_until_its_error_surfaces()
        {
            var client = new SnapshotServiceClient(_httpClientFactory, new JsonSerializer(), _toolbarContext);
            // With no session, CreateSnapshot throws before sending anything, so no Serve call is
            // needed here.
            await Assert.ThrowsAsync<InvalidOperationException>(() => client.CreateSnapshot(new byte[0], "s", "n", false));
            Assert.Empty(_requests);

            SignIn("ann");
            // Every GET gets 500. Four recorded requests mean a first attempt plus three retries
            // before the error reaches the caller.
            var serving = Serve(4, (request, body) => (500, ""));
            await Assert.ThrowsAnyAsync<Exception>(() => client.GetSnapshot(7));

            Assert.True(serving.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(4, _requests.Count);
        }
        /// <summary>
        /// Records which ct token strategy was created and each Authenticate call. It returns the
        /// preset Session, so the test can check that it is passed through unchanged.
        /// </summary>
        private class CtTokenSteps : ICtTokenAuthenticationStrategyFactory
        {
            public readonly List<string> Steps = new List<string>();
            public ISession Session;

            public IAuthenticationStrategy Create(string ctToken)
            {
                Steps.Add("ct token " + ctToken);
                return new Step(Steps, Session);
            }

            public IAuthenticationStrategy CreateDirect(string ctToken)
            {
                Steps.Add("direct " + ctToken);
                return new Step(Steps, Session);
            }

            private class Step : IAuthenticationStrategy
            {
                private readonly List<string> _steps;
                private readonly ISession _session;
                public Step(List<string> steps, ISession session) { _steps = steps; _session = session; }

                public Task<ISession> Authenticate(LoginType loginType)
                {
                    _steps.Add("authenticate " + loginType);
                    return Task.FromResult(_session);
                }
            }
        }

        /// <summary>
        /// Builds the strategy against the listener with a fresh autopush client and empty
        /// command-line arguments.
        /// </summary>
        private TransparentAuthenticationStrategy Transparent(CtTokenSteps steps) =>
            new TransparentAuthenticationStrategy(_httpClientFactory, _toolbarContext, steps, Autopush(), new CommandLineArguments(new string[0]));

        [Fact]
        public async Task A_transparent_login_takes_the_CTSESSION_cookie_and_signs_in_with_it_through_the_ct_token_step()
        {
            // The single answer sets a CTSESSION cookie. The strategy reads its value and hands it
            // to the ct token step.
            var serving = Serve(1, (request, body) => (200, ""), response => response.Headers.Add("Set-Cookie", "CTSESSION=tok123; Path=/"));
            var saml = new System.Security.SecureString();
            var steps = new CtTokenSteps { Session = Session.CreateNew(IdentityProviderType.WebSSO, saml, "ann", LoginType.IntegratedWindowsAuthentication,
                false, false, false, WebSsoConnectionType.Unknown, DateTimeOffset.UtcNow.AddHours(1), null) };

            var session = await Transparent(steps).Authenticate(LoginType.IntegratedWindowsAuthentication);

            Assert.True(serving.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(new[] { "GET /appmarket/auth_res/getCTSession" }, _requests);
            // Create is used, not CreateDirect, followed by one Authenticate with the same login
            // type.
            Assert.Equal(new[] { "ct token tok123", "authenticate IntegratedWindowsAuthentication" }, steps.Steps);
            Assert.Same(steps.Session, session);
        }

        [Fact]
        public async Task A_transparent_login_stops_before_the_ct_token_step_when_the_server_sets_no_cookie_or_fails()
        {
            // _requests already holds the current request when answer runs, so the count is 1 for
            // the first request, which gets 200 with no cookie, and 2 for the second, which gets
            // 404.
            var serving = Serve(2, (request, body) => (_requests.Count == 1 ? 200 : 404, ""));
            var steps = new CtTokenSteps();

            var noCookie = await Assert.ThrowsAsync<LoginException>(() => Transparent(steps).Authenticate(LoginType.IntegratedWindowsAuthentication));
            var failed = await Assert.ThrowsAsync<LoginException>(() => Transparent(steps).Authenticate(LoginType.IntegratedWindowsAuthentication));

            Assert.True(serving.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(LoginErrorType.MissingWebSsoIWAMapping, noCookie.ErrorType);
            Assert.Equal(LoginErrorType.Unknown, failed.ErrorType);
            // Neither failure ever reaches the ct token factory.
            Assert.Empty(steps.Steps);
        }
        [Fact]
        public async Task A_web_sso_answer_ends_the_login_with_its_mapped_error_or_redirects_to_the_next_securid_step()
        {
            // Answers by path: a locked-account reason, a next-token reason carrying a secure id
            // state, and 500 for any other path.
            var serving = Serve(3, (request, body) =>
                request.Url.AbsolutePath == "/locked" ? (401, "{\"success\":false,\"reason\":\"ACCOUNT_LOCKED\"}")
                : request.Url.AbsolutePath == "/next" ? (401, "{\"success\":false,\"reason\":\"NEXT_TOKEN_REQUIRED\",\"securIdState\":\"s1\"}")
                : (500, ""));
            var parser = new WebSsoResponseParser(new JsonSerializer(), new SamlAssertionParser(), null);
            // Retry is disabled, so each path costs exactly one request and three served answers
            // cover all three calls.
            var http = _httpClientFactory.Create(RequestOption.DisableKeepAlive, RequestOption.TimeoutIs10Sec, RequestOption.DisableRetry);
            // Relative paths resolve against the factory's base address, which points at the
            // listener.
            async Task<ISession> Answer(string path) => await parser.ParseBasicAuthenticationResponse(
                await http.GetAsync(new Uri(path, UriKind.Relative)), LoginType.Password, IdentityProviderType.CIDP);

            var locked = await Assert.ThrowsAsync<LoginException>(() => Answer("/locked"));
            var next = await Assert.ThrowsAsync<LoginRedirectException>(() => Answer("/next"));
            var broken = await Assert.ThrowsAsync<LoginException>(() => Answer("/broken"));

            Assert.True(serving.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(LoginErrorType.AccountLocked, locked.ErrorType);
            Assert.Equal(LoginLocation.NextToken, next.Location);
            Assert.Equal("s1", next.SecureIdState);
            // A 500 with an empty body maps to InvalidServerResponse, because there is no reason
            // field to map.
            Assert.Equal(LoginErrorType.InvalidServerResponse, broken.ErrorType);
        }
    }
}
