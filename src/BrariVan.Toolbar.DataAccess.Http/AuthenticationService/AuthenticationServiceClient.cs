/*
 * Authenticates a toolbar user by matching each login kind (password, NORTENO, Digipass, SecurId
 * with its next-token and new-pin steps, transparent Windows login and CT token) with a strategy
 * from an injected factory. Every strategy then runs through one private pipeline. The pipeline
 * authenticates, records analytics for direct attempts, builds SSO cookies from the session's SAML
 * assertion, checks entitlements for a MAS restriction, sets default cookies for main logins and
 * enforces security-question setup. A command-line switch read once at construction sends the
 * credential and CT token entry points straight to their direct strategies; transparent login
 * ignores it. Only the CT token path retries with its direct strategy on failure.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.EntitlementsService;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Security;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService
{
    /// <summary>
    /// Keeps no mutable state of its own: every field is assigned once in the constructor, and each
    /// login asks a factory for its strategy.
    /// </summary>
    internal class AuthenticationServiceClient : IAuthenticationServiceClient
    {
        private static readonly ILog Log = LogManager.GetLogger<AuthenticationServiceClient>();

        private readonly IAuthenticationStrategyFactory _authenticationStrategyFactory;
        /// <summary>
        /// A delegate rather than an instance, so each transparent login calls it to obtain a
        /// strategy instead of reusing one stored here.
        /// </summary>
        private readonly Func<Tbws.ITransparentAuthenticationStrategy> _transparentAuthenticationStrategyFactory;
        private readonly ICtTokenAuthenticationStrategyFactory _ctTokenAuthenticationStrategyFactory;
        private readonly IPublicAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
        private readonly ICommandLineArguments _commandLineArguments;
        private readonly IToolbarContext _toolbarContext;
        private readonly IWebSsoCookieAppender _webSsoCookieAppender;
        private readonly IEntitlementsServiceClient _entitlementsServiceClient;
        private readonly IRequiredAuthenticationProvider _requiredAuthenticationProvider;
        private readonly IFeatureFlagManager _featureFlagManager;
        /// <summary>
        /// Copied from the command-line arguments once at construction, so later changes to those
        /// arguments do not affect this client.
        /// </summary>
        private readonly bool _forceFallback;

        public AuthenticationServiceClient(IAuthenticationStrategyFactory authenticationStrategyFactory,
            Func<Tbws.ITransparentAuthenticationStrategy> transparentAuthenticationStrategyFactory,
            ICtTokenAuthenticationStrategyFactory ctTokenAuthenticationStrategyFactory,
            IToolbarContext toolbarContext, IWebSsoCookieAppender webSsoCookieAppender,
            IEntitlementsServiceClient entitlementsServiceClient,
            IRequiredAuthenticationProvider requiredAuthenticationProvider,
            IFeatureFlagManager featureFlagManager, IPublicAutopushAnalyticServiceClient autopushAnalyticServiceClient,
            ICommandLineArguments commandLineArguments)
        {
            _toolbarContext = toolbarContext;
            _webSsoCookieAppender = webSsoCookieAppender;
            _entitlementsServiceClient = entitlementsServiceClient;
            _authenticationStrategyFactory = authenticationStrategyFactory;
            _transparentAuthenticationStrategyFactory = transparentAuthenticationStrategyFactory;
            _ctTokenAuthenticationStrategyFactory = ctTokenAuthenticationStrategyFactory;
            _requiredAuthenticationProvider = requiredAuthenticationProvider;
            _featureFlagManager = featureFlagManager;
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
            _commandLineArguments = commandLineArguments;
            _forceFallback = _commandLineArguments.ForceDirectAuthentication;
        }

        /// <summary>
        /// Each Perform*Authentication method follows the same pattern. It goes straight to its
        /// direct variant when fallback is forced, and otherwise uses the normal strategy with
        /// LoginState.Prime. The non-CT methods never retry the direct variant on failure; callers
        /// must invoke it themselves.
        /// </summary>
        public async Task<ISession> PerformBasicAuthentication(NetworkCredential credentials, LoginScope loginScope)
        {
            // With forced fallback the normal strategy is never created; the direct method builds
            // its own and passes LoginState.Fallback, which turns on the direct-authentication
            // analytics events.
            if (_forceFallback)
            {
                return await PerformBasicAuthenticationFallback(credentials, loginScope);
            }

            // Strategy creation is awaited outside the pipeline's try block, so a failure here is
            // neither logged nor published as a failure event by PerformAuthentication.
            var strategy = await _authenticationStrategyFactory.CreateBasicStrategy(credentials);

            return await PerformAuthentication(strategy, LoginType.Password, loginScope, LoginState.Prime, credentials);
        }

        public async Task<ISession> PerformBasicAuthenticationFallback(NetworkCredential credentials, LoginScope loginScope)
        {
            var strategy = await _authenticationStrategyFactory.CreateBasicDirectStrategy(credentials);

            // LoginState.Fallback is what makes the pipeline publish a usage event on success and
            // a failure event on error.
            return await PerformAuthentication(strategy, LoginType.Password, loginScope, LoginState.Fallback, credentials);
        }

        public async Task<ISession> PerformNORTENOAuthentication(NetworkCredential credentials, LoginScope loginScope)
        {
            if (_forceFallback)
            {
                return await PerformNORTENOAuthenticationFallback(credentials, loginScope);
            }

            var strategy = await _authenticationStrategyFactory.CreateNORTENOStrategy(credentials);

            return await PerformAuthentication(strategy, LoginType.NorteNo, loginScope, LoginState.Prime, credentials);
        }

        public async Task<ISession> PerformNORTENOAuthenticationFallback(NetworkCredential credentials, LoginScope loginScope)
        {
            var strategy = await _authenticationStrategyFactory.CreateNORTENODirectStrategy(credentials);

            return await PerformAuthentication(strategy, LoginType.NorteNo, loginScope, LoginState.Fallback, credentials);
        }

        public async Task<ISession> PerformDigipassAuthentication(NetworkCredential credentials, LoginScope loginScope)
        {
            if (_forceFallback)
            {
                return await PerformDigipassAuthenticationFallback(credentials, loginScope);
            }

            var strategy = await _authenticationStrategyFactory.CreateDigipassStrategy(credentials);

            return await PerformAuthentication(strategy, LoginType.Digipass, loginScope, LoginState.Prime, credentials);
        }

        public async Task<ISession> PerformDigipassAuthenticationFallback(NetworkCredential credentials, LoginScope loginScope)
        {
            var strategy = await _authenticationStrategyFactory.CreateDigipassDirectStrategy(credentials);

            return await PerformAuthentication(strategy, LoginType.Digipass, loginScope, LoginState.Fallback, credentials);
        }

        public async Task<ISession> PerformSecurIdAuthentication(NetworkCredential credentials, LoginScope loginScope)
        {
            if (_forceFallback)
            {
                return await PerformSecurIdAuthenticationFallback(credentials, loginScope);
            }

            var strategy = await _authenticationStrategyFactory.CreateSecurIdStrategy(credentials);

            return await PerformAuthentication(strategy, LoginType.SecurId, loginScope, LoginState.Prime, credentials);
        }

        public async Task<ISession> PerformSecurIdAuthenticationFallback(NetworkCredential credentials, LoginScope loginScope)
        {
            var strategy = await _authenticationStrategyFactory.CreateSecurIdDirectStrategy(credentials);

            return await PerformAuthentication(strategy, LoginType.SecurId, loginScope, LoginState.Fallback, credentials);
        }

        /// <summary>
        /// nextToken and secureIdState go only to the strategy factory; the pipeline still receives
        /// LoginType.SecurId, so this step counts as a SecurId login for every later check.
        /// </summary>
        public async Task<ISession> PerformSecurIdAuthenticationNextToken(NetworkCredential credentials, SecureString nextToken, string secureIdState, LoginScope loginScope)
        {
            if (_forceFallback)
            {
                return await PerformSecurIdAuthenticationNextTokenFallback(credentials, nextToken, secureIdState, loginScope);
            }

            var strategy = await _authenticationStrategyFactory.CreateNextTokenStrategy(credentials, nextToken, secureIdState);

            return await PerformAuthentication(strategy, LoginType.SecurId, loginScope, LoginState.Prime, credentials);
        }

        public async Task<ISession> PerformSecurIdAuthenticationNextTokenFallback(NetworkCredential credentials, SecureString nextToken, string secureIdState, LoginScope loginScope)
        {
            var strategy = await _authenticationStrategyFactory.CreateNextTokenDirectStrategy(credentials, nextToken, secureIdState);

            return await PerformAuthentication(strategy, LoginType.SecurId, loginScope, LoginState.Fallback, credentials);
        }

        /// <summary>
        /// As with the next-token step, newPin and secureIdState reach only the factory, and the
        /// login type stays SecurId.
        /// </summary>
        public async Task<ISession> PerformSecurIdAuthenticationNewPin(NetworkCredential credentials, SecureString newPin, string secureIdState, LoginScope loginScope)
        {
            if (_forceFallback)
            {
                return await PerformSecurIdAuthenticationNewPinFallback(credentials, newPin, secureIdState, loginScope);
            }

            var strategy = await _authenticationStrategyFactory.CreateNewPinStrategy(credentials, newPin, secureIdState);

            return await PerformAuthentication(strategy, LoginType.SecurId, loginScope, LoginState.Prime, credentials);
        }

        public async Task<ISession> PerformSecurIdAuthenticationNewPinFallback(NetworkCredential credentials, SecureString newPin, string secureIdState, LoginScope loginScope)
        {
            var strategy = await _authenticationStrategyFactory.CreateNewPinDirectStrategy(credentials, newPin, secureIdState);

            return await PerformAuthentication(strategy, LoginType.SecurId, loginScope, LoginState.Fallback, credentials);
        }

        /// <summary>
        /// Both branches use a new transparent strategy with MainLogin scope and no credentials. Only
        /// the reported login type differs, which decides whether the Password/IntegratedWindowsAuthentication restriction check
        /// applies later.
        /// </summary>
        public async Task<ISession> PerformTransparentAuthentication()
        {
            if (_commandLineArguments.EnableBotIWA)
            {
                // Null credentials are never read for these login types, because the pipeline
                // reads credentials only for Password logins.
                return await PerformAuthentication(_transparentAuthenticationStrategyFactory(), LoginType.BotIWA, LoginScope.MainLogin, LoginState.Prime, null);
            }
            else
            {
                return await PerformAuthentication(_transparentAuthenticationStrategyFactory(), LoginType.IntegratedWindowsAuthentication, LoginScope.MainLogin, LoginState.Prime, null);
            }
        }

        public async Task<ISession> PerformTransparentAuthenticationAs(string userName)
        {
            Argument.RequireNotNullOrEmpty(userName, nameof(userName));

            // The whole pipeline runs with MainLogin scope first, so by the time a name mismatch
            // throws, default SSO cookies for the transparent user have already been appended.
            var session = await PerformTransparentAuthentication();

            var currentTransparentLogin = session.UserLogin;

            if (!string.Equals(userName, currentTransparentLogin, StringComparison.InvariantCultureIgnoreCase))
            {
                throw new LoginException($"Transparent login differs from the last one. ('{currentTransparentLogin}' vs '{userName}')", LoginErrorType.NotAuthenticatedUser, userName);
            }

            return session;
        }

        public async Task<ISession> PerformCtSessionAuthentication(string ctToken, LoginType loginType, LoginScope loginScope)
        {
            // Unlike the other entry points, a failure of the normal CT strategy does not
            // propagate; it falls through to the direct strategy below.
            if (_forceFallback == false)
            {
                // Create runs inside the if but before the try, so an exception from it skips the
                // retry and reaches the caller directly.
                var authenticationStrategy = _ctTokenAuthenticationStrategyFactory.Create(ctToken);

                try
                {
                    return await PerformAuthentication(authenticationStrategy, loginType, loginScope, LoginState.Prime,
                        null);
                }
                catch (Exception e)
                {
                    // DisableAuthFallback turns the retry off; the bare throw keeps the original
                    // exception and its stack.
                    if (_toolbarContext.DisableAuthFallback)
                    {
                        throw;
                    }
                    // The catch takes every exception type, so a ChangeLoginTypeException or
                    // SecurityQuestionsNotSetException from the pipeline also leads to a second,
                    // direct attempt.
                    Log.Error("CT SESSION authentication failed. Trying fallback", e);
                }
            }

            // Reached either when fallback is forced or after a logged failure of the normal CT
            // strategy.
            return await PerformCtSessionAuthenticationFallback(ctToken, loginType, loginScope);
        }

        /// <summary>
        /// Private, unlike the other direct variants, so callers reach the direct CT path only
        /// through PerformCtSessionAuthentication.
        /// </summary>
        private async Task<ISession> PerformCtSessionAuthenticationFallback(string ctToken, LoginType loginType, LoginScope loginScope)
        {
            var authenticationStrategy = _ctTokenAuthenticationStrategyFactory.CreateDirect(ctToken);

            return await PerformAuthentication(authenticationStrategy, loginType, loginScope, LoginState.Fallback, null);
        }

        /// <summary>
        /// This is the shared pipeline. It authenticates, reports fallback use, builds SSO cookies,
        /// applies the restriction check, sets default cookies for MainLogin, and enforces security
        /// questions, in that order. Any exception is logged and rethrown with its original stack.
        /// </summary>
        private async Task<ISession> PerformAuthentication(IAuthenticationStrategy authenticationStrategy, LoginType loginType, LoginScope loginScope, LoginState loginState, NetworkCredential credentials)
        {
            try
            {
                Log.Info($"Performing authentication using {authenticationStrategy.GetType().Name}, type: {loginType}, scope: {loginScope}, state: {loginState}");
                var session = await authenticationStrategy.Authenticate(loginType);
                // Only direct attempts are reported; the event carries the requested login type as
                // text, not the type the session reports.
                if (loginState == LoginState.Fallback)
                {
                    _autopushAnalyticServiceClient.EnqueuePublicEventPublish(FeatureUsageEvent
                        .Create(FeatureCategories.Authentication, "Perform", "Direct Authentication", loginType.ToString()));
                }

                // In this format string "{{" and "}}" are escaped braces, so "{{{1}}}" prints the
                // session inside literal braces, for example "{abc}" when the session's text is
                // "abc".
                Log.InfoFormat("Successfully authenticated using {0}: {{{1}}}, checking user is entitled...", authenticationStrategy.GetType(), session);

                // The assertion is converted to a plain string once and reused by both cookie
                // appends below.
                var saml = SecureStringHelper.ToPlainString(session.SamlAssertion);
                var cookieContainerWithNoMasCookies = CookieExtensions.CreateContainer();
                // Appending into a new local container, rather than passing null as the MainLogin
                // step below does, gives the restriction check cookies built from the session now
                // being authenticated.
                _webSsoCookieAppender.AppendToDefaultUrls(saml, cookieContainerWithNoMasCookies);

                // With the flag off, every login is checked. With it on, the check only runs for
                // MainLogin scope, or when an existing session's login type does not match the
                // Password requirement. A secondary login made while a session that needs no
                // second factor is active therefore skips the check.
                if (_featureFlagManager.GetFlagValueIfInitializedOrDefault("toolbar.secondary.suppress.twofa", false))
                {
                    //do not check for mas login with passwords if user logged-in with loginType that don't need 2fa
                    if (loginScope == LoginScope.MainLogin ||
                        (_toolbarContext.Session != null &&
                         !_requiredAuthenticationProvider.Matches(RequiredAuthentication.Password,
                             _toolbarContext.Session.LoginType)))
                    {
                        await CheckMasRestrictionOnPassword(cookieContainerWithNoMasCookies, session);
                    }
                }
                else
                {
                    await CheckMasRestrictionOnPassword(cookieContainerWithNoMasCookies, session);
                }

                // Cookies reach the default URLs only after the restriction check has passed, so a
                // blocked login never leaves SSO cookies behind. Only MainLogin scope sets them.
                if (loginScope == LoginScope.MainLogin)
                {
                    _webSsoCookieAppender.AppendToDefaultUrls(saml, null);
                }

                // Only Password logins by external, non-RBAS users without security questions are
                // stopped here. The exception carries the session and the raw credentials so the
                // caller can finish setup. This path relies on credentials being non-null, which
                // the Password entry points always pass.
                if (!session.HasSecurityQuestions && loginType == LoginType.Password && !session.IsUserInternal && !session.IsRbasUser)
                {
                    throw new SecurityQuestionsNotSetException(session, credentials.UserName, credentials.Password);
                }

                GC.Collect(); // We know this will be called after a legit login that many objects are at Gen 2

                return session;
            }
            catch (Exception ex)
            {
                // This catch also sees the exceptions thrown on purpose above, such as
                // SecurityQuestionsNotSetException, so on a direct attempt those are published as
                // failure events too.
                if (loginState == LoginState.Fallback)
                {
                    _autopushAnalyticServiceClient.EnqueuePublicEventPublish(FeatureFailureEvent
                        .Create(FeatureCategories.Authentication, "Perform", "Direct Authentication", loginType.ToString(), ex.GetChainedMessage()));
                }
                Log.Error($"Failed to authenticate login type: {loginType}, login scope: {loginScope}, login loginState: {loginState}", ex);

                throw;
            }
        }

        /// <summary>
        /// Only Password and IntegratedWindowsAuthentication sessions are checked. Token-based and BotIWA logins return at once
        /// without calling the entitlements service.
        /// </summary>
        private async Task CheckMasRestrictionOnPassword(CookieContainer cookieContainer, ISession session)
        {
            Log.Info("Checking for MAS restriction");

            // The type comes from the returned session, not from the requested loginType, so the
            // login type the strategy reports decides whether the check runs.
            var authType = session.LoginType;
            if (authType != LoginType.Password && authType != LoginType.IntegratedWindowsAuthentication)
            {
                return;
            }

            // Entitlements are requested for the application name "Toolbar", using the session's
            // user login and the cookie container the pipeline built.
            var entitlements = await _entitlementsServiceClient.GetEntitlementsForUser("Toolbar", session.UserLogin, cookieContainer);
            // One entitlement with this alias is enough to block the login, whatever else the list
            // holds; an empty list lets the login through.
            var isMasOnly = entitlements.Any(x => x.Alias == "tb_sguser_execute");
            if (isMasOnly)
            {
                Log.WarnFormat("User {0} tried to login by {1} being permissioned for MAS only", session.UserLogin, authType);
                // Propagates through PerformAuthentication, which logs it and, on a direct
                // attempt, publishes a failure event before rethrowing to the caller.
                throw new ChangeLoginTypeException(ChangeLoginTypeReason.MasBotCredentialsNotAllowed);
            }
        }
    }
}
