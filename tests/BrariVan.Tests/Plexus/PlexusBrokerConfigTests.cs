/*
 * Builds the broker's environment variables through the real config provider against a local HTTP
 * listener that stands in for the toolbar web service. The certificate is downloaded into a
 * temporary directory, and its password is read from a config JSON that each test sets before it
 * builds the environment. Features and the TLS choice come from a small provider. Interface fakes
 * based on RealProxy return named property values, and default values for every other member.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration.Locations;
using BrariVan.Toolbar.Foundation.Model.Plexus;
using BrariVan.Toolbar.Foundation.Model.Synapse;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Plexus;
using Xunit;
using JsonSerializer = BrariVan.Toolbar.Foundation.Serialization.JsonSerializer;

namespace BrariVan.Tests.Plexus
{
    /// <summary>
    /// The broker's environment: the certificate and its password fetched from the toolbar web
    /// service (a listener on 127.0.0.1 here), the features, and TLS 1.2 only when it is forced.
    /// </summary>
    public sealed class PlexusBrokerConfigTests : IDisposable
    {
        private readonly HttpListener _server = new HttpListener();
        private readonly ToolbarContext _toolbarContext = new ToolbarContext();
        /// <summary>
        /// A unique temporary directory serves as the root temp directory, so the downloaded
        /// certificate lands there and Dispose can delete it.
        /// </summary>
        private readonly string _tempDir = Path.Combine(Path.GetTempPath(), "plexus-config-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Each test sets this before building the environment, and null makes the config request
        /// answer 404.
        /// </summary>
        private string _configJson;

        public PlexusBrokerConfigTests()
        {
            // Binding to port 0 lets the OS pick a free port, which is read and released so the
            // listener can use it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var baseUri = new Uri($"http://127.0.0.1:{port}/");
            _server.Prefixes.Add(baseUri.ToString());
            _server.Start();
            // The serve loop runs in the background until Dispose closes the listener.
            Task.Run(Serve);
            // Both service URLs of the test location point at the local listener, so every request
            // the provider makes reaches Serve.
            _toolbarContext.UpdateLocation(new LocationDetails("TEST", default(LocationTier), baseUri.ToString(), baseUri.ToString(), null, null));
            Directory.CreateDirectory(_tempDir);
        }

        public void Dispose()
        {
            // Closing the listener makes the pending GetContextAsync throw, and that ends the
            // serve loop.
            _server.Close();
            Directory.Delete(_tempDir, true);
        }

        // The certificate is the path it was asked under; the config is what the test set.
        private async Task Serve()
        {
            while (_server.IsListening)
            {
                HttpListenerContext context;
                // Any failure to get a request, including the one caused by closing, stops the
                // loop quietly.
                try { context = await _server.GetContextAsync(); }
                catch (Exception) { return; }
                var path = context.Request.Url.AbsolutePath;
                // The certificate's body is its own request path, so the test can see which URL it
                // was fetched from. Any other path gets a null body.
                var body = path.EndsWith("/blob.bin") ? path : path.EndsWith("/config.json") ? _configJson : null;
                // A null body becomes a 404 with an empty body.
                context.Response.StatusCode = body == null ? 404 : 200;
                var bytes = Encoding.UTF8.GetBytes(body ?? "");
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// The provider type is looked up by name and built with non-public binding flags, so a
        /// non-public type or constructor still works. The argument order must match its
        /// constructor.
        /// </summary>
        private IDictionary<string, string> BrokerEnvironment(BrokerFeatures features, bool forceTls12)
        {
            var cookieCache = new CookieCache();
            // Logging is a pass-through and certificate handling does nothing, so requests go
            // unchanged to the local listener.
            var httpClientFactory = new HttpClientFactory(new PassThroughLogging(), _toolbarContext, new RetryHandlerFactory(),
                new WebRequestHandlerFactory(cookieCache), new CookieUpdateHandlerFactory(new CommonCookieUpdater(cookieCache, new ICookieChangeListener[0])),
                () => new JsonSerializer(), new TestVersion(), new NoCertificateExceptions());
            var type = typeof(IPlexusBrokerConfigProvider).Assembly.GetType("BrariVan.Toolbar.Foundation.Model.Plexus.PlexusBrokerConfigProvider", true);
            var provider = (IPlexusBrokerConfigProvider)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new object[]
                {
                    Fake<IInteropBrokerDirectoryProvider>.With(("LogDir", "broker-logs")),
                    Fake<ISynapseSettings>.With(),
                    new Features(features, forceTls12),
                    httpClientFactory,
                    Fake<IToolbarDirectoriesProvider>.With(("RootTempDirectory", _tempDir)),
                }, null);
            // The downloads have happened by the time this property is read, because a failed
            // download is expected to throw from this method.
            return provider.EnvironmentVariablesForPlexusBroker;
        }

        [Fact]
        public void BrokerGetsTheDownloadedCertificateItsPasswordAndTheFeatures()
        {
            // The password is expected to be read from the config's property2.
            _configJson = @"{ ""property2"": ""secret-from-config"" }";

            var environment = BrokerEnvironment(BrokerFeatures.IdValidation | BrokerFeatures.Wss, false);

            var certificatePath = environment["PLEXUS_CERTIFICATE_PATH"];
            Assert.Equal(_tempDir, Path.GetDirectoryName(certificatePath));
            // The file's content equals the requested path, which shows the certificate came from
            // the PLEXUS_CONFIG GLOBAL download.
            Assert.Equal("/tbws/api/download/PLEXUS_CONFIG/GLOBAL/active.zip/blob.bin", File.ReadAllText(certificatePath));
            Assert.Equal("secret-from-config", environment["PLEXUS_CERTIFICATE_PASSWORD"]);
            // The combined feature flags are written as their numeric value, which is 3 for
            // IdValidation and Wss together.
            Assert.Equal("3", environment["PLEXUS_BROKER_FEATURES"]);
            Assert.Equal("broker-logs", environment["PLEXUS_BROKER_LOG_DIR"]);
            // The SSL protocols variable is left out entirely unless TLS 1.2 is forced.
            Assert.False(environment.ContainsKey("PLEXUS_SSL_PROTOCOLS"));
        }

        [Fact]
        public void ForcedTls12AndAnEmptyConfigShowInTheEnvironment()
        {
            _configJson = "{}";

            var environment = BrokerEnvironment(BrokerFeatures.None, true);

            // A config without the property yields an empty password rather than a missing key.
            Assert.Equal("", environment["PLEXUS_CERTIFICATE_PASSWORD"]);
            Assert.Equal("Tls12", environment["PLEXUS_SSL_PROTOCOLS"]);
        }

        [Fact]
        public void AFailedConfigDownloadFailsTheEnvironmentRatherThanStartingTheBrokerWithoutAPassword()
        {
            // A null config makes the listener answer 404, and building the environment must then
            // throw.
            _configJson = null;

            Assert.ThrowsAny<Exception>(() => BrokerEnvironment(BrokerFeatures.None, false));
        }

        /// <summary>
        /// Returns the features and the TLS choice given at construction.
        /// </summary>
        private sealed class Features : IPlexusBrokerFeaturesProvider
        {
            private readonly bool _forceTls12;

            public Features(BrokerFeatures features, bool forceTls12)
            {
                _features = features;
                _forceTls12 = forceTls12;
            }

            private readonly BrokerFeatures _features;
            BrokerFeatures IPlexusBrokerFeaturesProvider.Features => _features;
            public bool ForceTls12() => _forceTls12;
        }

        /// <summary>An interface whose named properties give the values set; every other member its default.</summary>
        private sealed class Fake<T> : RealProxy
        {
            private readonly Dictionary<string, object> _values;

            /// <summary>
            /// The proxy implements T, and every call on it arrives at Invoke.
            /// </summary>
            private Fake(Dictionary<string, object> values) : base(typeof(T))
            {
                _values = values;
            }

            /// <summary>
            /// Property reads reach the proxy as calls to their get_ methods, so each name is
            /// stored under that prefix.
            /// </summary>
            public static T With(params (string name, object value)[] values)
                => (T)new Fake<T>(values.ToDictionary(v => "get_" + v.name, v => v.value)).GetTransparentProxy();

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var returnType = ((MethodInfo)call.MethodBase).ReturnType;
                // An unnamed member returning a value type gets that type's default instance.
                // Reference types and void get null.
                if (!_values.TryGetValue(call.MethodName, out var value) && returnType.IsValueType && returnType != typeof(void))
                {
                    value = Activator.CreateInstance(returnType);
                }
                return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
            }
        }

        private class PassThroughLogging : ILoggingHandlerFactory
        {
            /// <summary>
            /// The inner handler is returned unchanged, so no logging handler is added to the
            /// pipeline.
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
    }
}
