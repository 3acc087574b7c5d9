using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.MISService;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.Authentication
{
    /// <summary>
    /// Drives one sign-in attempt and retries with another login type whenever the workflow throws
    /// ChangeLoginTypeException, so a session comes back or an exception escapes.
    /// </summary>
    internal sealed class Authenticator : IAuthenticator
    {
        private static readonly ILog Log = LogManager.GetLogger<Authenticator>();

        private readonly IToolbarContext _toolbarContext;
        private readonly ILoginWorkflow _loginWorkflow;
        private readonly DataAccess.AuthenticationService.IRequiredAuthenticationProvider _requiredAuthenticationProvider;
        private readonly ILinkedAccountAuthenticator _linkedAccountAuthenticator;
        private readonly AuthSettings _authSettings;

        public Authenticator(
            IToolbarContext toolbarContext,
            ILoginWorkflow loginWorkflow,
            AuthSettings authSettings,
            DataAccess.AuthenticationService.IRequiredAuthenticationProvider requiredAuthenticationProvider,
            ILinkedAccountAuthenticator linkedAccountAuthenticator)
        {
            _toolbarContext = toolbarContext;
            _loginWorkflow = loginWorkflow;
            _authSettings = authSettings;
            _requiredAuthenticationProvider = requiredAuthenticationProvider;
            _linkedAccountAuthenticator = linkedAccountAuthenticator;
        }

        /// <summary>
        /// A ChangeLoginTypeException passed in as previousLoginException is acted on before any
        /// form is shown; other exceptions are passed on to the native form.
        /// </summary>
        public async Task<ISession> PerformAuthentication(Exception previousLoginException)
        {
            // Fill initial login name from last user
            var lastUser = _authSettings.LastLoginName;
            var initialLoginType = _requiredAuthenticationProvider.GetInitialLoginType(
                _authSettings.LastLoginType, _authSettings.RequiredAuthentication,
                _authSettings.UseSecondaryMsaLogin);

            // Integrated (Windows) login that the user did not start and that has no linked
            // account skips the previous exception and passes a null login type, so the workflow
            // picks the type itself.
            if (initialLoginType == LoginType.IntegratedWindowsAuthentication && _authSettings.InitiatedByUser == false && _authSettings.UseSecondaryMsaLogin == false)
            {
                // No need to ask to the user for his identity since was detected and not prompt is requested by the authentication provider
                return await LoginByType(lastUser, null);
            }

            return await LoginByType(lastUser, initialLoginType, previousLoginException);
        }

        /// <summary>
        /// Recursive through ChangeLoginType: every switch calls back here, so a workflow that
        /// keeps throwing the same change request would loop without end.
        /// </summary>
        private async Task<ISession> LoginByType(
            string initialUsername,
            LoginType? initialLoginType = null,
            Exception previousLoginException = null,
            string message = null)
        {
            Log.InfoFormat("Performing authentication, user='{0}', loginType='{1}'", initialUsername, initialLoginType);

            // Handle ChangeLoginType from previous exceptions
            var changeLoginTypeException = previousLoginException as ChangeLoginTypeException;
            if (changeLoginTypeException != null)
            {
                return await ChangeLoginType(initialUsername, changeLoginTypeException);
            }

            var loginType = initialLoginType ?? await _loginWorkflow.SelectLoginType(_authSettings.RequiredAuthentication);
            // The configuration can force the web form even for a native login type.
            var useWebForm = IsWebLogin(loginType) || _toolbarContext.Configuration.UseWebLoginPage;
            try
            {
                ISession loginSession;
                if (useWebForm )
                {
                    // Normal web login
                    loginSession = await _loginWorkflow.LoginByWebForm(initialUsername, loginType, message);
                }
                else
                {
                    // Native login
                    loginSession = await _loginWorkflow.LoginByNativeForm(initialUsername, loginType, previousLoginException, message);
                }

                // The linked account login runs only after the primary login succeeds and takes
                // that session as its input.
                if (_authSettings.UseSecondaryMsaLogin)
                {
                    loginSession = await _linkedAccountAuthenticator.Authenticate(_authSettings.SecondaryMsaLoginId, loginSession, System.Threading.CancellationToken.None, _authSettings.LoginScope);
                }

                return loginSession;
            }
            catch (ChangeLoginTypeException ex)
            {
                // Handle some case where changing login type is required like
                //   - Native login don't have valid GApp credential to perform a web login
                //   - Native login with "Proxy required" to perform a basic login (not handled for the moment)
                changeLoginTypeException = ex;
            }
            catch (ForceWebLoginException forceWebLoginException)
            {
                // Native controller requested to force web login
                try
                {
                    // The forced web login reuses the user name and password from the native form,
                    // and the command must be a key in ForceWebLoginCommandMap or the lookup
                    // throws.
                    return await _loginWorkflow.LoginByWebForm(forceWebLoginException.UserName, loginType, message, forceWebLoginException.Password, ForceWebLoginException.ForceWebLoginCommandMap[forceWebLoginException.Command]);
                }
                catch (ChangeLoginTypeException ex)
                {
                    // Exit forced method by performing a change login type
                    initialUsername = forceWebLoginException.UserName;
                    changeLoginTypeException = ex;
                }
            }

            // Reached only from the catch blocks above, so changeLoginTypeException is never null
            // here.
            return await ChangeLoginType(initialUsername, changeLoginTypeException);
        }

        /// <summary>
        /// Maps the reason for a change to the next login attempt; an unknown reason throws instead
        /// of retrying.
        /// </summary>
        private async Task<ISession> ChangeLoginType(string initialUsername, ChangeLoginTypeException changeLoginTypeException)
        {
            var reason = changeLoginTypeException.Reason;
            var loginType = changeLoginTypeException.LoginType;
            Log.DebugFormat("ChangeLoginType(reason='{0}', loginType='{1}')", reason, loginType);

            switch (reason)
            {
                case ChangeLoginTypeReason.WebLoginRequest:
                    {
                        // The exception message is passed on so the next form can show why the
                        // login type changed.
                        return await LoginByType(initialUsername, loginType, null, changeLoginTypeException.Message);
                    }
                case ChangeLoginTypeReason.MasAuthenticationRequired:
                case ChangeLoginTypeReason.MasBotCredentialsNotAllowed:
                    {
                        //By forcing a failed native login here we display the error message
                        //related to the credentials not being enough for the user (MAS).
                        var exception = new LoginException(
                            "MAS authentication required",
                            LoginErrorType.MasAuthenticationRequired);
                        // The type is fixed to the native password form whatever the exception
                        // asked for, and the synthetic exception reaches the native form as its
                        // previous error.
                        return await LoginByType(initialUsername, LoginType.Password, exception);
                    }
                case ChangeLoginTypeReason.UserChoice:
                case ChangeLoginTypeReason.SecureIdDecomission:
                case ChangeLoginTypeReason.MsaUnavailable:
                case ChangeLoginTypeReason.DdsaUnavailable:
                    {
                        // User requested change login type manually (from PBTK), or the type
                        // tried is no longer available: the user picks another.
                        var newLoginType = await _loginWorkflow.SelectLoginType(_authSettings.RequiredAuthentication);
                        return await LoginByType(initialUsername, newLoginType);
                    }
                default:
                    // Also hit by any reason added to the enum but not handled above.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The login types signed in through a web page (the Microsoft and OpenID Connect
        /// providers); every other type has its native form.
        /// </summary>
        private static bool IsWebLogin(LoginType loginType)
        {
            return loginType == LoginType.AzureMFA || loginType == LoginType.OIDC;
        }

    }
}
