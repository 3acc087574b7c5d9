/*
 * Establishes and replaces the toolbar's authenticated session from three sources: integrated
 * Windows authentication through the authentication service client, SAML assertions from standard
 * input or the command line, or an interactive login that is a dialog for WebSSO and the login
 * service for CIDP. Every successful path passes its result through the lite session factory into
 * ActivateSession. ActivateSession may shorten the session's lifetime, rebuilds the SSO cookies
 * and publishes the session through the toolbar context writer. Authenticate is the startup entry
 * point, and the Reauthenticate methods serve later re-logins. InvalidateSession clears both the
 * context and the cookies.
 */
using System;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Http.AuthenticationService;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.Security;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Lite.Model.Configuration;
using BrariVan.Toolbar.Lite.Model.Session;
using BrariVan.Toolbar.Lite.Services.StartupParametersProvider;
using BrariVan.Toolbar.Login.Core;
using BrariVan.Toolbar.Foundation.Model.Lite;
using IRequiredAuthenticationProvider = BrariVan.Toolbar.DataAccess.AuthenticationService.IRequiredAuthenticationProvider;

namespace BrariVan.Toolbar.Lite.Services.Authentication;

internal class AuthenticationService : IAuthenticationService
{
    private static readonly ILog Log = LogManager.GetLogger<AuthenticationService>();
    private readonly ILiteCommandLineArgumentsProvider _liteCommandLineArgumentsProvider;
    private readonly ISamlReader _samlReader;
    private readonly IAuthenticationServiceClient _authenticationServiceClient;
    private readonly IToolbarContextWriter _toolbarContextWriter;
    private readonly IWebSsoCookieAppender _webSsoCookieAppender;
    private readonly IToolbarContext _toolbarContext;
    private readonly ISamlAssertionParser _samlAssertionParser;
    private readonly IBasicAuthenticationDialog _basicAuthenticationDialog;
    private readonly ILiteSessionFactory _liteSessionFactory;
    private readonly ISamlComplementer _samlComplementer;
    private readonly ILoginService _loginService;
    private readonly IRequiredAuthenticationProvider _requiredAuthenticationProvider;
    private readonly IIdentityProviderSelector _identityProviderSelector;

    public AuthenticationService(
        ILiteCommandLineArgumentsProvider liteCommandLineArgumentsProvider,
        ISamlReader samlReader,
        IAuthenticationServiceClient authenticationServiceClient,
        IToolbarContextWriter toolbarContextWriter,
        IWebSsoCookieAppender webSsoCookieAppender,
        IToolbarContext toolbarContext,
        ISamlAssertionParser samlAssertionParser,
        IBasicAuthenticationDialog basicAuthenticationDialog,
        ILiteSessionFactory liteSessionFactory,
        ISamlComplementer samlComplementer,
        ILoginService loginService,
        IRequiredAuthenticationProvider requiredAuthenticationProvider,
        IIdentityProviderSelector identityProviderSelector
    )
    {
        _liteCommandLineArgumentsProvider = liteCommandLineArgumentsProvider;
        _samlReader = samlReader;
        _authenticationServiceClient = authenticationServiceClient;
        _toolbarContextWriter = toolbarContextWriter;
        _webSsoCookieAppender = webSsoCookieAppender;
        _toolbarContext = toolbarContext;
        _samlAssertionParser = samlAssertionParser;
        _basicAuthenticationDialog = basicAuthenticationDialog;
        _liteSessionFactory = liteSessionFactory;
        _samlComplementer = samlComplementer;
        _loginService = loginService;
        _requiredAuthenticationProvider = requiredAuthenticationProvider;
        _identityProviderSelector = identityProviderSelector;
    }

    public async Task Authenticate()
    {
        Log.InfoFormat("Authenticating...");
        var commandLineArguments = _liteCommandLineArgumentsProvider.LiteCommandLineArguments;
        if (commandLineArguments.ParentLoginType.HasValue)
        {
            // The parent login type is only written when the command line supplies one, so an
            // absent value leaves the context as it was.
            _toolbarContextWriter.SetParentLoginType(commandLineArguments.ParentLoginType);
        }
        if (commandLineArguments.UseTransparentAuthentication)
        {
            Log.InfoFormat(
                "Using Integrated Windows Authentication because command line argument 'ngl.useTransparentAuthentication=true' is provided");
            // If transparent authentication succeeds, the return skips standard input entirely.
            // Any exception is logged and control falls through to the SAML path below.
            try
            {
                await AuthenticateTransparently();
                return;
            }
            catch (Exception exception)
            {
                Log.ErrorFormat(
                    "Exception while authenticating transparently. Fallback to authentication by provided saml.",
                    exception);
            }
        }
        // Reads one line from standard input. Null means an empty line or a read or decode
        // failure.
        var saml = await _samlReader.ReadNew();
        if (saml == null)
        {
            // Without SAML the session carries only the identity provider and user name, so
            // ActivateSession clears cookies without appending any.
            var session = _liteSessionFactory.Create(commandLineArguments.UserCredentials.IdentityProvider,
                commandLineArguments.UserCredentials.UserName);
            ActivateSession(session); Log.InfoFormat("Successfully Authenticated without saml");
        }
        else
        {
            // ReadNew has just stored the collection in _samlReader.Current, so the default
            // arguments reuse it instead of reading standard input a second time.
            await ReauthenticateWithProvidedArguments(commandLineArguments);
        }
    }

    /// <summary>
    /// Returns true only when a new session was activated with more than five seconds left. It
    /// returns false when no SAML is available or when the active session already holds the same
    /// assertion. If waitForNewSaml is set, a fresh stdin read takes precedence over
    /// useSamlFromCmdArgs.
    /// </summary>
    public async Task<bool> ReauthenticateWithProvidedArguments(ILiteCommandLineArguments commandLineArguments,
        bool waitForNewSaml = false, bool useSamlFromCmdArgs = false
    )
    {
        Log.InfoFormat("Re-authenticating with saml provided in stdin");
        SamlCollection? saml;
        if (waitForNewSaml)
        {
            saml = await _samlReader.ReadNew();
        }
        else
        {
            saml = (useSamlFromCmdArgs && commandLineArguments.SamlCollection != null)
                ? commandLineArguments.SamlCollection
                : _samlReader.Current;
        }
        if (saml == null)
        {
            Log.InfoFormat("Skipping re-authentication because samls are not provided in stdin");
            return false;
        }
        // Only one assertion is compared, chosen by commandLineArguments.IdentityProvider: WebSSO
        // uses WebSsoSaml and every other value uses CidpSaml.
        var currentSaml = (commandLineArguments.IdentityProvider == IdentityProviderType.WebSSO ? saml.WebSsoSaml : saml.CidpSaml).ToPlainString();
        // Comparing plain strings against the active session avoids re-activating, which would
        // reset cookies, when the same SAML is delivered again.
        if (_toolbarContext.Session != null && _toolbarContext.Session.SamlAssertion.ToPlainString() == currentSaml)
        {
            Log.InfoFormat(
                "Skipping re-authentication because Toolbar is already authenticated with the same saml");
            return false;
        }
        // The expiry parsed from the compared assertion becomes the session's validity, while both
        // assertions are still handed to the factory.
        var samlValidUntil = _samlAssertionParser.Parse(currentSaml).ValidUntil;
        Log.DebugFormat("WebSso cookie expiry date is: {0}", samlValidUntil);
        var session = _liteSessionFactory.Create(commandLineArguments.UserCredentials.IdentityProvider, saml.WebSsoSaml, saml.CidpSaml, commandLineArguments.UserCredentials.UserName, samlValidUntil, commandLineArguments.LoginType, commandLineArguments.LastLoginDateTime);
        ActivateSession(session);
        Log.InfoFormat("Successfully re-authenticated with saml provided in stdin");
        // For example, an assertion with three seconds remaining is still activated but yields
        // false. RemainingTime is read after ActivateSession, so any simulated expiration is
        // already applied.
        return session.RemainingTime > TimeSpan.FromSeconds(5);
    }

    /// <summary>
    /// Exceptions are not caught here; they reach the fallback handler in Authenticate.
    /// </summary>
    private async Task AuthenticateTransparently()
    {
        Log.InfoFormat("Authenticating transparently...");
        var session =
            await _authenticationServiceClient.PerformTransparentAuthentication();
        // The transparent session is passed through the SAML complementer before activation, the
        // same step every interactive path takes.
        session = await _samlComplementer.Complement(session, CancellationToken.None);
        ActivateSession(_liteSessionFactory.Create(session));
        Log.InfoFormat("Successfully authenticated transparently");
    }

    /// <summary>
    /// Same sequence as the startup transparent path but for a named user, and failures propagate
    /// to the caller.
    /// </summary>
    public async Task ReauthenticateTransparently(string userName)
    {
        Log.InfoFormat("Re-authenticating transparently...");
        var session =
            await _authenticationServiceClient.PerformTransparentAuthenticationAs(userName);
        session = await _samlComplementer.Complement(session, CancellationToken.None);
        ActivateSession(_liteSessionFactory.Create(session));
        Log.InfoFormat("Successfully re-authenticated transparently");
    }

    /// <summary>
    /// Returns false when the chosen login flow yields no session, such as when the user closes the
    /// toolbar from the dialog; any provider other than WebSSO or CIDP throws.
    /// </summary>
    public async Task<bool> ReauthenticateBasic(ISession lastSession)
    {
        // The provider is chosen at call time, not taken from the last session.
        var identityProvider = await _identityProviderSelector.GetIdentityProvider();
        var newSession = identityProvider switch
        {
            IdentityProviderType.WebSSO => await ReauthenticateBasic_WebSSO(lastSession),
            IdentityProviderType.CIDP => await ReauthenticateBasic_CIDP(lastSession),
            _ => throw new ArgumentOutOfRangeException()
        };
        if (newSession != null)
        {
            ActivateSession(_liteSessionFactory.Create(newSession));
            return true;
        }
        return false;
    }

    private async Task<ISession> ReauthenticateBasic_WebSSO(ISession lastSession)
    {
        var session = await _basicAuthenticationDialog.Authenticate(lastSession);
        session = await _samlComplementer.Complement(session, CancellationToken.None);
        return session;
    }

    private async Task<ISession> ReauthenticateBasic_CIDP(ISession lastSession)
    {
        // The user name is fixed to the last session's login. A password is demanded only when the
        // provider matches Password for the last login type; otherwise any method is accepted, and
        // transparent authentication is off.
        var auth = new AuthenticationContext
        {
            LoginScope = LoginScope.MainLogin,
            Username = lastSession.UserLogin,
            CanChangeUsername = false,
            RequiredAuthentication = _requiredAuthenticationProvider.Matches(RequiredAuthentication.Password, lastSession.LoginType) ? RequiredAuthentication.Password : RequiredAuthentication.Any,
            UseTransparentAuthentication = false
        };
        var session = await _loginService.Login(auth);
        session = await _samlComplementer.Complement(session, CancellationToken.None);
        return session;
    }

    public async Task InvalidateSession()
    {
        Log.Debug("Invalidating session");
        // The context is invalidated before the cookies are reset.
        await _toolbarContextWriter.InvalidateSession();
        _webSsoCookieAppender.ResetAuthenticationCookies();
    }

    /// <summary>
    /// Order matters here. The simulated expiration is applied before publishing so listeners see
    /// the shortened RemainingTime. Cookies from the previous session are cleared before new ones
    /// are appended, and LoggedIn runs last, once cookies are in place.
    /// </summary>
    private void ActivateSession(LiteSession session)
    {
        // A null session throws here, before any cookie or context change.
        Argument.RequireNotNull(session, nameof(session));
        var overrideSamlDuration = _liteCommandLineArgumentsProvider.LiteCommandLineArguments.OverrideSamlDuration;
        if (overrideSamlDuration.HasValue)
        {
            Log.WarnFormat("Enable session expiration simulation after '{0}' because 'ngl.overrideSamlDuration' argument provided in command line", overrideSamlDuration.Value);
            session.SimulateExpiration(overrideSamlDuration.Value);
        }
        _webSsoCookieAppender.ResetAuthenticationCookies();
        Log.Debug("Updating toolbar context with new session.");
        var samlAssertion = session.SamlAssertion;
        if (samlAssertion != null)
        {
            Log.Debug("Update sso cookies");
            _webSsoCookieAppender.AppendToDefaultUrls(samlAssertion.ToPlainString());
        }
        _toolbarContextWriter.LoggedIn(session);
        Log.InfoFormat("New session activated. User name: '{0}', remaining time: '{1}', login type: '{2}' ", session.UserLogin, session.RemainingTime, session.LoginType);
    }
}
