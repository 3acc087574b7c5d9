using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Infrastructure;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    /// <summary>
    /// Registered by hand rather than by the container's scan.
    /// </summary>
    [ManualRegistration]
    internal class HttpClientFactory : IHttpClientFactory
    {
        /// <summary>
        /// Applied process-wide through ServicePointManager, so it limits connections for every
        /// HTTP user in the process, not just clients made here.
        /// </summary>
        private const int GlobalConnectionLimit = 4;
        private readonly ILoggingHandlerFactory _loggingHandlerFactory;
        private readonly IRetryHandlerFactory _retryHandlerFactory;
        private readonly IWebRequestHandlerFactory _webRequestHandlerFactory;
        private readonly IToolbarContext _toolbarContext;
        private readonly ICookieUpdateHandlerFactory _cookieUpdateHandlerFactory;
        private readonly IToolbarVersionProvider _toolbarVersionProvider;
        private readonly Func<Foundation.Serialization.IJsonSerializer> _jsonSerializerFactory;
        private readonly ICertificateValidatorExceptions _certificateValidator;

        private static readonly ILog Log = LogManager.GetLogger<HttpClientFactory>();

        /// <summary>
        /// The static constructor runs once per process before the first factory use, so these
        /// global settings are set once, not per client.
        /// </summary>
        static HttpClientFactory()
        {
            Log.InfoFormat("Initializing global connectivity options");
            
            ServicePointManager.DefaultConnectionLimit = GlobalConnectionLimit; // Because we use a global static class we must mindful of other classes that access it.
            Log.InfoFormat("Default connection limit set to {0}", GlobalConnectionLimit);
            // Without this, POST requests may wait for a 100-Continue reply before sending the
            // body.
            ServicePointManager.Expect100Continue = false; // Quoting https://stackoverflow.com/questions/566437/http-post-returns-error-417-expectation-failed-c-sharp with the headline "ServicePointManager and the "Expect: 100-Continue" header": "... the ServicePointManager class will by default also set or reset the "Expect: 100-Continue" header, further complicating how POST requests are built, but this can be changed as such: ServicePointManager.Expect100Continue = false;"
            var currentSecurityProtocol = ServicePointManager.SecurityProtocol;
            try
            {
                // Enables every protocol value the runtime's enum defines at or above TLS 1.2, so
                // newer versions join automatically; older ones are turned off. Aggregate throws
                // if none match, which the catch logs, leaving the previous value in place.
                var supportedSecurityProtocols = Enum.GetValues(typeof(SecurityProtocolType))
                    .OfType<SecurityProtocolType>()
                    .Where(protocol => protocol >= SecurityProtocolType.Tls12)
                    .Aggregate((current, protocol) => current | protocol);
                ServicePointManager.SecurityProtocol = supportedSecurityProtocols;
                Log.InfoFormat("Supported security protocols set to {0} from the default value {1}", supportedSecurityProtocols, currentSecurityProtocol);
            }
            catch (Exception e)
            {
                Log.ErrorFormat("Exception while enabling security protocols. Using the default value {0}", e, currentSecurityProtocol);
            }
        }

        public HttpClientFactory(ILoggingHandlerFactory loggingHandlerFactory, 
            IToolbarContext toolbarContext, 
            IRetryHandlerFactory retryHandlerFactory,
            IWebRequestHandlerFactory webRequestHandlerFactory,
            ICookieUpdateHandlerFactory cookieUpdateHandlerFactory, 
            Func<Foundation.Serialization.IJsonSerializer> jsonSerializerFactory, 
            IToolbarVersionProvider toolbarVersionProvider, 
            ICertificateValidatorExceptions certificateValidator)
        {
            _loggingHandlerFactory = loggingHandlerFactory;
            _toolbarContext = toolbarContext;
            _retryHandlerFactory = retryHandlerFactory;
            _webRequestHandlerFactory = webRequestHandlerFactory;
            _cookieUpdateHandlerFactory = cookieUpdateHandlerFactory;
            _jsonSerializerFactory = jsonSerializerFactory;
            _toolbarVersionProvider = toolbarVersionProvider;
            _certificateValidator = certificateValidator;
        }

        /// <summary>
        /// Creates an instance to communicate with a resource with a given address. 
        /// The instance reuses the same connections as other instances created in this way 
        /// so execute inside the same module lifetimecope to share the connection pool.
        /// </summary>
        /// <returns>Newly created instance</returns>
        /// <remarks>
        /// All instances created via this factory method are sharing the single global
        /// IRequestDuplicator instance, which holds the decorated singleton instance of HttpClient. 
        /// (Maximum number of concurrent connections to one host)  
        /// </remarks>
        public IHttpClientFacade Create(
            IWebProxy proxy,
            bool keepAlive,
            TimeSpan requestTimeout, 
            bool retryOnFail,
            bool allowAutoRedirect = true)
        {
            var handler = _webRequestHandlerFactory.Create(proxy, allowAutoRedirect);

            return Create(
                _toolbarContext.Location.ToolbarServerUri, 
                keepAlive, 
                requestTimeout,
                retryOnFail,
                handler);
        }

        /// <summary>
        /// Creates an instance to communicate with a resource with a given address. 
        /// The instance reuses the same connections as other instances created in this way 
        /// so execute inside the same module lifetimecope to share the connection pool.
        /// </summary>
        /// <param name="baseAddress">The base URI that the client connects.</param>
        /// <param name="keepAlive">A value indicating whether to use keepalive.</param>
        /// <param name="requestTimeout">Set to custom timeout, otherwise use the default value for the Setup connections.</param>
        /// <param name="retryOnFail">A value indicating whether to allow retry on fail.</param>
        /// <param name="allowAutoRedirect">A value indicating whether to allow automatic redirects.</param>
        /// <returns>Newly created instance</returns>
        /// <remarks>
        /// All instances created via this factory method are sharing the single global
        /// IRequestDuplicator instance, which holds the decorated singleton instance of HttpClient. 
        /// (Maximum number of concurrent connections to one host)  
        /// </remarks>
        public IHttpClientFacade Create(
            Uri baseAddress, 
            bool keepAlive, 
            TimeSpan requestTimeout, 
            bool retryOnFail, 
            bool allowAutoRedirect = true,
            Action<HttpRequestHeaders> defaultHeadersSetup = null,
            CookieContainer overrideCookieContainer = null)
        {
            var handler = _webRequestHandlerFactory.CreateWithDefaultProxy(allowAutoRedirect, overrideCookieContainer);
            return Create(baseAddress, keepAlive, requestTimeout, retryOnFail, handler, defaultHeadersSetup);
        }

        /// <summary>
        /// Creates an instance to communicate with a resource with a given address and use the connection pool from the PortalClient.
        /// The instance reuses the same connections as other instances created in this way 
        /// so execute inside the same module lifetimecope to share the connection pool.
        /// </summary>
        /// <returns>Newly created instance</returns>
        /// <remarks>
        /// All instances created via this factory method are sharing the single global
        /// IRequestDuplicator instance, which holds the decorated singleton instance of HttpClient. 
        /// (Maximum number of concurrent connections to one host)  
        /// </remarks>
        public IHttpClientFacade Create(
            bool keepAlive, 
            TimeSpan requestTimeout, 
            bool retryOnFail, 
            bool allowAutoRedirect = true, 
            CookieContainer overrideCookieContainer = null, 
            string sessionId = null)
        {
            var handler = _webRequestHandlerFactory.CreateWithDefaultProxy(allowAutoRedirect, overrideCookieContainer);

            return Create(
                _toolbarContext.Location.ToolbarServerUri,
                keepAlive,
                requestTimeout,
                retryOnFail,
                handler,
                sessionId: sessionId
            );
        }

        /// <summary>
        /// Order matters: each handler wraps the previous one, so the outermost, session uid, runs
        /// first and logging sits closest to the network. Retries therefore pass through the cookie
        /// and logging handlers on every attempt, while the request uid and session headers are set
        /// once above the retry loop.
        /// </summary>
        private IHttpClientFacade Create(
            Uri baseAddress, 
            bool keepAlive, 
            TimeSpan requestTimeout,
            bool retryOnFail, 
            HttpMessageHandler handler, 
            Action<HttpRequestHeaders> defaultHeadersSetup = null,
            string sessionId = null)
        {
            handler = _loggingHandlerFactory.Create(handler);
            handler = _cookieUpdateHandlerFactory.Create(handler);
            var retrySettings = retryOnFail ? RetrySettings.Default : RetrySettings.NoRetry;
            handler = _retryHandlerFactory.Create(handler, retrySettings);
            handler = new GenerateRequestUidHandler(handler);
            // An explicit sessionId overrides the toolbar session; with none given, every client
            // shares the toolbar session id.
            handler = new SetXSessionUidHandler(handler, sessionId ?? _toolbarContext.ToolbarSessionId.ToString());
            var httpClient = new HttpClient(handler)
            {
                Timeout = requestTimeout,
                BaseAddress = baseAddress
            };
            // Caller defaults are applied before User-Agent and Connection, which are then added
            // on top.
            defaultHeadersSetup?.Invoke(httpClient.DefaultRequestHeaders);
            SetUserAgent(httpClient);
            SetKeepAlive(httpClient, keepAlive);

            return new HttpClientFacade(httpClient,
                _jsonSerializerFactory(),
                _certificateValidator);
        }

        private void SetUserAgent(HttpClient httpClient)
        {
            var userAgent = $"Toolbar NG/{_toolbarVersionProvider.Version} (BLOCKEXCEPTION NAR 58567-1)";
            httpClient.DefaultRequestHeaders.Add("User-Agent", userAgent);
        }
        
        private static void SetKeepAlive(HttpClient httpClient, bool keepAlive)
        {
            // "close" makes the server drop the connection after each response, so no pooled reuse
            // happens for this client.
            var connectionType = keepAlive ? "Keep-Alive" : "close";
            // Cleared first so only one Connection token is sent.
            httpClient.DefaultRequestHeaders.Connection.Clear();
            httpClient.DefaultRequestHeaders.Connection.Add(connectionType);
        }
    }
}
