/*
 * Logs in without asking for a password. A GET to a session endpoint, sent with a cookie container
 * made for this call, should leave a CTSESSION cookie, whose value becomes a CT token. That token
 * first goes to the strategy built by the factory's Create. If that throws and DisableAuthFallback
 * is off, the same token goes to the strategy from CreateDirect. Only the fallback publishes
 * analytics: a usage event on success, or a failure event with the chained message on error. A bad
 * status or a missing cookie raises its own LoginException.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.Extensions;


namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Tbws
{
    internal class TransparentAuthenticationStrategy : ITransparentAuthenticationStrategy
    {
        private static readonly ILog Log = LogManager.GetLogger<TransparentAuthenticationStrategy>();

        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IToolbarContext _toolbarContext;
        private readonly ICtTokenAuthenticationStrategyFactory _ctTokenAuthenticationStrategyFactory;
        private readonly IPublicAutopushAnalyticServiceClient _publicAutopushAnalyticServiceClient;
        private readonly ICommandLineArguments _commandLineArguments;

        public TransparentAuthenticationStrategy(
            IHttpClientFactory httpClientFactory,
            IToolbarContext toolbarContext,
            ICtTokenAuthenticationStrategyFactory ctTokenAuthenticationStrategyFactory,
            IPublicAutopushAnalyticServiceClient publicAutopushAnalyticServiceClient,
            ICommandLineArguments commandLineArguments)
        {
            _ctTokenAuthenticationStrategyFactory = ctTokenAuthenticationStrategyFactory;
            _httpClientFactory = httpClientFactory;
            _toolbarContext = toolbarContext;
            _publicAutopushAnalyticServiceClient = publicAutopushAnalyticServiceClient;
            _commandLineArguments = commandLineArguments;
        }

        public async Task<ISession> Authenticate(LoginType loginType)
        {
            // A fresh container per call means the cookie read back below comes from this
            // request's responses, not from an earlier login.
            var ctSessionCookieContainer = CookieExtensions.CreateContainer();

            // The client writes response cookies into that container, which is what lets
            // ParseCtTokenResponseMessage find CTSESSION afterwards.
            var httpClient = _httpClientFactory.Create(
                RequestOption.EnableKeepAlive,
                RequestOption.TimeoutIs40Sec,
                RequestOption.EnableRetry,
                overrideCookieContainer: ctSessionCookieContainer);

            IGetResponse ctSessionResponse;
            try
            {
                Log.Info($"Attempting to get CTSESSION cookie for loginType: {loginType}");
                // For BotIWA the URI is absolute from config; otherwise it is relative and
                // resolved by the client's base address.
                ctSessionResponse = await httpClient.GetAsync(GetCtSessionUri(loginType));
            }
            catch (Exception ex)
            {
                // Any error of the request itself, such as a timeout or connection failure, is
                // wrapped here. The parse step below is outside this try, so its own
                // LoginException reaches the caller unchanged.
                throw new LoginException("Exception while sending CT token request.", LoginErrorType.Unknown, ex);
            }

            var ctToken = ParseCtTokenResponseMessage(ctSessionCookieContainer, ctSessionResponse);

            var ctTokenAuthenticationStrategy = _ctTokenAuthenticationStrategyFactory.Create(ctToken);

            try
            {
                // Success returns at once and skips the fallback.
                return await ctTokenAuthenticationStrategy.Authenticate(loginType);
            }
            catch (Exception ex)
            {
                // With fallback disabled, the original exception is rethrown as it is, keeping its
                // type and stack, instead of being wrapped.
                if (_toolbarContext.DisableAuthFallback) 
                    throw;

                Log.Error("CT SESSION authentication failed. Trying fallback", ex);
            }

            try
            {
                // The fallback reuses the CT token from the first attempt, so no new CTSESSION
                // request is made. The first attempt's exception is only logged, not passed on.
                var session = await _ctTokenAuthenticationStrategyFactory.CreateDirect(ctToken).Authenticate(loginType);
                _publicAutopushAnalyticServiceClient.EnqueuePublicEventPublish(FeatureUsageEvent.Create(FeatureCategories.System, "Perform", "Direct Authentication", loginType.ToString()));
                return session;
            }
            catch (Exception ex)
            {
                // The failure event is queued before the throw, so the analytics record exists
                // even though the login fails.
                _publicAutopushAnalyticServiceClient.EnqueuePublicEventPublish(FeatureFailureEvent.Create(FeatureCategories.System, "Perform", "Direct Authentication", loginType.ToString(), ex.GetChainedMessage()));
                throw new LoginException("Exception while authenticating with CT token", LoginErrorType.Unknown, ex);
            }
        }

        /// <summary>
        /// Chooses the endpoint for the CTSESSION request by login type.
        /// </summary>
        private Uri GetCtSessionUri(LoginType loginType)
        {
            if (loginType == LoginType.BotIWA)
                return _toolbarContext.Location.WebLoginConfig.BotLoginUri;

            return new Uri("/appmarket/auth_res/getCTSession", UriKind.Relative);           
        }

        private string ParseCtTokenResponseMessage(CookieContainer cookieContainer, IGetResponse getResponse)
        {
            // A non-success status stops here, before any cookie lookup, and reports the status
            // code in the message.
            if (!getResponse.IsSuccessStatusCode)
            {
                throw new LoginException(
                    $"Received an invalid response from server when trying to retrieve CTSESSION, status code was {getResponse.StatusCode}",
                    LoginErrorType.Unknown
                );
            }

            // Cookies are looked up for the request URI, so CTSESSION must have been set with a
            // domain and path that match it. The CookieCollection name indexer yields null when no
            // such cookie exists.
            var cookieCollection = cookieContainer.GetCookies(getResponse.RequestUri);
            // The command line flag forces the missing cookie path, so the MissingWebSsoIWAMapping
            // error can be produced on demand.
            var ctSessionCookie = _commandLineArguments.EmulateCtSessionFailure ? null: cookieCollection["CTSESSION"];

            if (ctSessionCookie == null)
            {
                // A missing cookie gets the specific MissingWebSsoIWAMapping error type, whose
                // message tells support which mapping to request.
                throw new LoginException(
                    "Failed to extract CTSESSION cookie from the response provided by the server. " +
                    "Note to support: to enable integrated windows authentication, 'ssoactivedirectoryid' value should be mapped to user's windows account. " +
                    "Please contact WEBSSO support team to apply this mapping.",
                    LoginErrorType.MissingWebSsoIWAMapping
                );
            }

            // The cookie value is returned as it is, without decoding.
            return ctSessionCookie.Value;
        }
    }
}
