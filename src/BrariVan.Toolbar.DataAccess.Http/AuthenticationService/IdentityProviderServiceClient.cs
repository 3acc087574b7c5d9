/*
 * Asks a TBWS public feature endpoint whether the previous user name should sign in through CIDP
 * or WebSSO. The feature name depends on whether the toolbar's location is internal, the request
 * is a PUT carrying a small JSON context, and the text reply is mapped to an IdentityProviderType.
 * The HTTP client is created lazily on the first call, with keep-alive off, a 40 second timeout
 * and no retries, and is reused afterwards. Every exception inside the call is logged as a warning
 * and turned into null.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService
{
    public class IdentityProviderServiceClient : IIdentityProviderServiceClient
    {
        private const string GetIdentityProviderUrlFormat = "/tbws/api/public/feature/{0}/context";

        /// <summary>
        /// Doubled braces are format escapes, so "user1" becomes {"previous-username": "user1"}. A
        /// null name is formatted as an empty string, giving "".
        /// </summary>
        private const string ContextJsonFormat = "{{\"previous-username\": \"{0}\"}}";

        private static readonly ILog Log = LogManager.GetLogger<IdentityProviderServiceClient>();

        /// <summary>
        /// Default Lazy mode: concurrent first calls share one client, and an exception thrown
        /// while creating it is cached, so every later call fails the same way and returns null.
        /// </summary>
        private readonly Lazy<IHttpClientFacade> _httpClientLazy;

        private readonly IToolbarContext _toolbarContext;

        private IHttpClientFacade _httpClient
        {
            get { return _httpClientLazy.Value; }
        }

        public IdentityProviderServiceClient(IHttpClientFactory httpClientFactory, IToolbarContext toolbarContext)
        {
            _httpClientLazy = new Lazy<IHttpClientFacade>(() => httpClientFactory.Create(
                RequestOption.DisableKeepAlive,
                RequestOption.TimeoutIs40Sec,
                RequestOption.DisableRetry));
            _toolbarContext = toolbarContext;
        }

        /// <summary>
        /// Returns null on any failure, including a non-success status, a timeout or a bad body, so
        /// callers must treat null as "unknown" rather than WebSSO.
        /// </summary>
        public async Task<IdentityProviderType?> GetAssignedIdentityProvider(string lastUserName)
        {
            try
            {
                // For an internal location this yields
                // "/tbws/api/public/feature/cidp.toolbar.int/context". Reading Location inside the
                // try means a failure here also ends in null.
                var feature = _toolbarContext.Location.IsInternal ? "cidp.toolbar.int" : "cidp.toolbar.ext";
                // The URI is relative; no host is set in this class.
                var getUri = new Uri(string.Format(GetIdentityProviderUrlFormat, feature), UriKind.Relative);
                var context = string.Format(ContextJsonFormat, lastUserName);
                var response = await _httpClient.PutJsonAsync(getUri, context);
                // A non-success status throws here, so the catch turns it into null instead of
                // reading the body.
                response.EnsureSuccessStatusCode();

                var identityProviderResponse = await response.ReadContentAsAsync<string>();

                // Only the text "true", in any letter case, selects CIDP. Any other text,
                // including a null body, selects WebSSO.
                return identityProviderResponse?.ToLower() == "true"
                           ? IdentityProviderType.CIDP
                           : IdentityProviderType.WebSSO;
            }
            catch (Exception ex)
            {
                Log.Warn("Error getting assigned identity provider from TBWS", ex);
                return null;
            }
        }
    }
}
