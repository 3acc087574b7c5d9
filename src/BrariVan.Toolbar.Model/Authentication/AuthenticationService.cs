/*
 * Signs a user in by first trying transparent authentication and, when it is disabled or throws,
 * handing over to an authenticator built from the workflow and settings. A successful transparent
 * attempt returns its session at once. A failed attempt becomes a reason exception that is passed
 * to the fallback authenticator's PerformAuthentication. Most failures also report a failed login
 * to the attempt listener and the MIS service.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.Authentication;

namespace BrariVan.Toolbar.Model.Authentication
{
    internal class AuthenticationService : IAuthenticationService
    {
        private static readonly ILog Log = LogManager.GetLogger<AuthenticationService>();

        private const string UnknownUser = "unknown";

        private readonly IAuthenticationServiceClient _authenticationServiceClient;
        private readonly IMISPublicServiceClient _misPublicServiceClient;
        private readonly IAuthenticatorFactory _authenticatorFactory;
        private readonly ILoginAttemptListener _loginAttemptListener;

        public AuthenticationService(IAuthenticationServiceClient authenticationServiceClient, IMISPublicServiceClient misPublicServiceClient, IAuthenticatorFactory authenticatorFactory, ILoginAttemptListener loginAttemptListener)
        {
            _authenticationServiceClient = authenticationServiceClient;
            _misPublicServiceClient = misPublicServiceClient;
            _authenticatorFactory = authenticatorFactory;
            _loginAttemptListener = loginAttemptListener;
        }

        public async Task<ISession> Authenticate(ILoginWorkflow loginWorkflow, AuthSettings authSettings)
        {
            ISession session = null;
            Exception noTransparentSessionReason = null;

            // When disabled, noTransparentSessionReason stays null, so the fallback authenticator
            // gets no failure reason.
            if (authSettings.UseTransparentAuthentication)
            {
                try
                {
                    // KeepLastUser picks the variant that authenticates as the stored
                    // LastLoginName; otherwise the client chooses the identity itself.
                    session = authSettings.KeepLastUser ? await _authenticationServiceClient.PerformTransparentAuthenticationAs(authSettings.LastLoginName) : await _authenticationServiceClient.PerformTransparentAuthentication();
                    return session;
                }
                catch (LoginException ex)
                {
                    Log.Warn("Login error occurred during Transparent authentication...", ex);

                    // These two error types are forwarded unchanged. Any other LoginException is
                    // wrapped as an IntegratedWindowsAuthenticationError, with the original kept
                    // as the inner exception, so the fallback sees one of the expected types.
                    switch (ex.ErrorType)
                    {
                        case LoginErrorType.IntegratedWindowsAuthenticationError:
                        case LoginErrorType.NotAuthenticatedUser:
                            noTransparentSessionReason = ex;
                            break;
                        default:
                            noTransparentSessionReason = WrapExceptionAsTransparent(ex);
                            break;
                    }
                    // Prefers the user name carried by the exception and falls back to
                    // LastLoginName, which may also be null.
                    SendFailedMisEvent(ex.UserName ?? authSettings.LastLoginName);
                }
                catch (ChangeLoginTypeException ex)
                {
                    // A request to change login type is not logged and sends no failed-login
                    // event; it is only forwarded as the reason.
                    noTransparentSessionReason = ex;
                }
                catch (Exception ex)
                {
                    Log.Error("Unexpected error occurred during Transparent authentication...", ex);

                    // The unexpected exception is wrapped the same way, and the event is reported
                    // under LastLoginName because no exception-supplied name exists here.
                    noTransparentSessionReason = WrapExceptionAsTransparent(ex);
                    SendFailedMisEvent(authSettings.LastLoginName);
                }
            }
            else
            {
                Log.InfoFormat("Transparent authentication is disabled in the current context.");
            }

            // Reached only when transparent authentication is disabled or has thrown, since
            // success returns above.
            session = await _authenticatorFactory.Create(loginWorkflow, authSettings).PerformAuthentication(noTransparentSessionReason);

            return session;
        }

        /// <summary>
        /// The MIS registration task is not awaited, so this method returns before the event is
        /// sent, and its outcome never reaches Authenticate.
        /// </summary>
        private void SendFailedMisEvent(string userName)
        {
            // The listener is told only about a real user name, while the MIS event is still sent
            // with "unknown" in place of a null name.
            if (userName != null)
            {
                _loginAttemptListener.OnLoginAttempt(userName);
            }

            // ignoring error here: can't do nothing If misEvent can't be send.
            TaskHelper.IgnoreAwait(_misPublicServiceClient.RegisterFailedLoginEvent(Domain.Shared.WithProd.Login.Models.LoginType.IntegratedWindowsAuthentication, DataAccess.Analytic.LoginResult.AuthenticationFailure, userName ?? UnknownUser));
        }

        private static LoginException WrapExceptionAsTransparent(Exception exception)
        {
            // Always tags the result as IntegratedWindowsAuthenticationError and keeps the given
            // exception as the inner exception.
            return new LoginException("Unexpected exception on transparent login", LoginErrorType.IntegratedWindowsAuthenticationError, exception);
        }
    }
}
