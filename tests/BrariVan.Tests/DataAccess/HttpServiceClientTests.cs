/*
 * The preferences, feature-flag and multi-machine clients are sent through the product's
 * HttpClientFactory to a loopback HttpListener. Each test calls Serve with the exact number of
 * requests it expects and its own reply function. The task Serve returns finishes only after that
 * many requests, so waiting on it with a timeout checks the count as well as the replies. Requests
 * keeps "METHOD path?query" for each request, and SignIn gives the toolbar context a session for
 * clients that refuse to send without one.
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
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.DataAccess.Http.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Http.FeatureFlagService;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.DataAccess.Http.SynapseMultiMachineService;
using BrariVan.Toolbar.DataAccess.Http.UserPreferencesService;
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.Configuration.Locations;
using BrariVan.Toolbar.Foundation.MISService;
using BrariVan.Toolbar.Foundation.Synapse;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Xunit;
using JsonSerializer = BrariVan.Toolbar.Foundation.Serialization.JsonSerializer;

namespace BrariVan.Tests.DataAccess
{
    // The preferences and feature-flag clients, each made by the data access's own HTTP
    // client factory against a listener on 127.0.0.1 that answers from the request it got.
    public class HttpServiceClientTests : IDisposable
    {
        private readonly HttpListener _server;
        private readonly Uri _baseUri;
        private readonly ToolbarContext _toolbarContext = new ToolbarContext();
        private readonly HttpClientFactory _httpClientFactory;
        /// <summary>
        /// The Serve task fills this under a lock, and request bodies are not included.
        /// </summary>
        public readonly List<string> Requests = new List<string>();

        public HttpServiceClientTests()
        {
            // Port 0 makes the OS pick a free port, which is read and released for the
            // HttpListener.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _baseUri = new Uri($"http://127.0.0.1:{port}/");
            _server = new HttpListener();
            _server.Prefixes.Add(_baseUri.ToString());
            _server.Start();

            // Both location URLs point at the listener root, so the clients resolve their paths
            // under it.
            _toolbarContext.UpdateLocation(new LocationDetails("TEST", default(LocationTier), _baseUri.ToString(), _baseUri.ToString(), null, null));
            var cookieCache = new CookieCache();
            _httpClientFactory = new HttpClientFactory(new PassThroughLogging(), _toolbarContext, new RetryHandlerFactory(),
                new WebRequestHandlerFactory(cookieCache), new CookieUpdateHandlerFactory(new CommonCookieUpdater(cookieCache, new ICookieChangeListener[0])),
                () => new JsonSerializer(), new TestVersion(), new NoCertificateExceptions());
        }

        public void Dispose() => _server.Close();

        // The logging handler waits on the latency client it names; requests go straight on.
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

        /// <summary>
        /// Counts re-authentications and always reports them as successful. Renewing the broker id
        /// returns the same id, and the post and poll paths are relative to BaseUri.
        /// </summary>
        private class MultiMachineContext : IMultiMachineSynapseServiceContext
        {
            public int Reauthentications;
            public MultiMachineContext(Uri baseUri) { BaseUri = baseUri; }
            public Guid CurrentBrokerId { get; } = Guid.NewGuid();
            public Uri BaseUri { get; }
            public Uri PostUriRelative => new Uri("interop/post", UriKind.Relative);
            public Uri PollUriRelative => new Uri("interop/poll", UriKind.Relative);
            public bool TryReauthenticate() { Reauthentications++; return true; }
            public Guid RenewBrokerId() => CurrentBrokerId;
        }

        // Answers each request with what answer() makes of its method, path, headers and body.
        private Task Serve(int requests, Func<HttpListenerRequest, string, (int status, string body, Action<HttpListenerResponse> headers)> answer)
        {
            return Task.Run(async () =>
            {
                // Takes exactly the given number of requests. A missing request leaves the task
                // unfinished, so the test's Wait times out, and a request beyond the count gets no
                // answer.
                for (var i = 0; i < requests; i++)
                {
                    var context = await _server.GetContextAsync();
                    string body;
                    using (var reader = new StreamReader(context.Request.InputStream))
                        body = reader.ReadToEnd();
                    // Each request is logged before its reply is built, so requests that fail are
                    // counted too.
                    lock (Requests) Requests.Add(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery);
                    var (status, text, headers) = answer(context.Request, body);
                    context.Response.StatusCode = status;
                    headers?.Invoke(context.Response);
                    var bytes = Encoding.UTF8.GetBytes(text ?? "");
                    // Every reply is labelled as JSON whatever its status.
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
        }

        private void SignIn(string user)
        {
            var saml = new System.Security.SecureString();
            foreach (var c in "<saml/>") saml.AppendChar(c);
            _toolbarContext.LoggedIn(Session.CreateNew(IdentityProviderType.WebSSO, saml, user, LoginType.Password,
                false, false, false, WebSsoConnectionType.WebSSO, DateTimeOffset.UtcNow.AddHours(1), null));
        }

        [Fact]
        public async Task Preferences_are_written_and_read_back()
        {
            SignIn("ann");
            var stored = new Dictionary<string, string>();
            // A PUT stores its body under the last path segment and answers 204 with an ETag equal
            // to the number of stored keys. A GET returns all stored values as one JSON object
            // with the same ETag.
            var serving = Serve(2, (request, body) =>
            {
                if (request.HttpMethod == "PUT")
                {
                    stored[request.Url.AbsolutePath.Split('/').Last()] = body;
                    return (204, null, r => r.Headers.Add("ETag", "\"" + stored.Count + "\""));
                }
                return (200, "{" + string.Join(",", stored.Select(p => "\"" + p.Key + "\":" + p.Value)) + "}", r => r.Headers.Add("ETag", "\"" + stored.Count + "\""));
            });
            // The "/toolbar" root puts requests under preferences/toolbar, with the preference key
            // as the last path segment.
            var client = new PreferencesServiceClientFactory(_toolbarContext, _httpClientFactory).Create("/toolbar", "PreferencesClient");

            var saved = await client.SaveData(new PreferenceUpdateBuilder().Build("theme", "{ \"dark\" : true }", DateTimeOffset.UtcNow), null, null);
            var loaded = await client.LoadData(skipServerCache: true);

            // Waiting on serving confirms that both requests arrived within ten seconds.
            Assert.True(serving.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(new[] { "PUT /tbws/api/user/current/preferences/toolbar/theme", "GET /tbws/api/user/current/preferences/toolbar" }, Requests);
            Assert.Equal(SaveOperationStatus.Success, saved.Status);
            // One key was stored, so both ETags are "1".
            Assert.Equal("\"1\"", saved.EntityTag);
            Assert.True((bool)loaded.Data["theme"]["dark"]);
            Assert.Equal("\"1\"", loaded.EntityTag);
        }

        [Fact]
        public async Task A_preference_write_is_retried_as_the_policy_says_and_a_stale_cache_asks_for_synchronization()
        {
            SignIn("ann");
            // A write with If-Match "old" is refused with 412, and any other write gets 500.
            var serving = Serve(4, (request, body) => request.Headers["If-Match"] == "\"old\"" ? (412, null, null) : (500, null, null));
            var client = new PreferencesServiceClientFactory(_toolbarContext, _httpClientFactory).Create("", "PreferencesClient");
            // RetryCount 2 allows two retries after the first try when the server errs.
            client.SetPolicies(new PreferencesPoliciesDto { RetryCount = 2 });
            var update = new PreferenceUpdateBuilder().Build("a", "1", DateTimeOffset.UtcNow);

            // The write that gets 500 is tried three times, once plus two retries, and then
            // reports ServerError.
            Assert.Equal(SaveOperationStatus.ServerError, (await client.SaveData(update, null, "\"new\"")).Status);
            // The 412 write is not retried and asks for synchronization instead, so the two saves
            // make four requests in all.
            Assert.Equal(SaveOperationStatus.SynchronizationRequired, (await client.SaveData(update, null, "\"old\"")).Status);

            Assert.True(serving.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(4, Requests.Count);
        }

        [Fact]
        public async Task A_preference_is_not_sent_before_sign_in()
        {
            var client = new PreferencesServiceClientFactory(_toolbarContext, _httpClientFactory).Create("", "PreferencesClient");
            var result = await client.SaveData(new PreferenceUpdateBuilder().Build("a", "1", DateTimeOffset.UtcNow), null, null);
            // Without a session the save reports ToolbarNotAuthenticated and sends nothing.
            Assert.Equal(SaveOperationStatus.ToolbarNotAuthenticated, result.Status);
            Assert.Empty(Requests);
        }

        [Fact]
        public async Task Feature_flags_are_fetched_for_the_named_user_and_retried_until_the_server_answers()
        {
            var attempts = 0;
            // The first two attempts get 502. The third answers newSearch true only when the
            // X-User-Name header is ann and the tags query is toolbar.
            var serving = Serve(3, (request, body) => ++attempts < 3
                ? (502, "", null)
                : (200, "{\"newSearch\":" + (request.Headers["X-User-Name"] == "ann" && request.QueryString["tags"] == "toolbar" ? "true" : "false") + "}", null));
            var client = new PublicFeatureFlagServiceClient(new JsonSerializer(), null, null, _toolbarContext, _httpClientFactory);
            // Initialize sets the user the flags are fetched for, which the server checks in the
            // header.
            client.Initialize("ann");

            var flags = await client.GetFeatureFlags();

            Assert.True(serving.Wait(TimeSpan.FromSeconds(10)));
            Assert.True(flags.FeatureFlags["newSearch"]);
            // Two failures and one success make three requests.
            Assert.Equal(3, Requests.Count);
        }

        [Fact]
        public async Task Feature_flags_come_back_failed_when_every_attempt_fails()
        {
            // Every attempt gets 500, and serving completes only after four requests, so the
            // client tries four times.
            var serving = Serve(4, (request, body) => (500, "", null));
            var client = new PublicFeatureFlagServiceClient(new JsonSerializer(), null, null, _toolbarContext, _httpClientFactory);

            // After the last failure the client returns the shared Failed instance rather than
            // throwing.
            Assert.Same(FeatureFlagResponse.Failed, await client.GetFeatureFlags());
            Assert.True(serving.Wait(TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public async Task A_multi_machine_message_still_refused_after_re_authentication_fails_instead_of_repeating()
        {
            // Both posts are refused with 401.
            var serving = Serve(2, (request, body) => (401, "", null));
            var context = new MultiMachineContext(_baseUri);
            // The send is not awaited here, so the test can bound it with a timeout.
            var send = new MultiMachineSynapseServiceClient(_httpClientFactory, context).TrySendMessage(null, "remote", new byte[] { 1 });

            // The send must finish within ten seconds, which it would not do if it kept
            // re-authenticating and posting.
            Assert.Same(send, await Task.WhenAny(send, Task.Delay(TimeSpan.FromSeconds(10))));
            await Assert.ThrowsAsync<System.Net.Http.HttpRequestException>(() => send);
            Assert.True(serving.Wait(TimeSpan.FromSeconds(10)));
            // There is one re-authentication after the first 401, and the second 401 then ends the
            // send with HttpRequestException after two posts.
            Assert.Equal(1, context.Reauthentications);
            Assert.Equal(new[] { "POST /interop/post", "POST /interop/post" }, Requests);
        }
    }
}
