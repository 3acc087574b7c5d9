/*
 * Awaits a Web SSO call and turns the WCF typed SOAP faults it may throw into the login layer's
 * own exceptions, so callers only deal with LoginException and LoginRedirectException. Faults that
 * ask for another authentication step (next token, new PIN, final login) become redirects that
 * carry the fault's SecurId state, and the rest become LoginException with a LoginErrorType. The
 * typed FaultException<T> handlers sit above the general Exception handler, which would otherwise
 * catch everything.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Http.WebSSOService;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Direct
{
    internal static class WebSsoExceptionConverter
    {
        public static async Task<T> ConvertWebSsoExceptions<T>(this Task<T> task, ILog log)
        {
            try
            {
                // Awaiting inside the try is what makes faults from the asynchronous call reach
                // the handlers below; returning the task without awaiting would let them pass
                // through untranslated.
                return await task;
            }
            catch (FaultException<PasswordExpiredFault>)
            {
                // No LoginErrorType is passed here, unlike the other LoginException handlers in
                // this method.
                throw new LoginException("User password has expired.");
            }
            catch (FaultException<AccountLockedFault>)
            {
                throw new LoginException("User account is locked.", LoginErrorType.AccountLocked);
            }
            catch (FaultException<IllegalUserFault>)
            {
                throw new LoginException("User provided invalid credentials.", LoginErrorType.InvalidCredentials);
            }
            catch (FaultException<NextTokenRequiredFault> exception)
            {
                // The fault detail's SecurIdState travels with the redirect, together with the
                // login location to show next.
                throw new LoginRedirectException(exception.Detail.SecurIdState, LoginLocation.NextToken);
            }
            catch (FaultException<NewPinRequiredFault> exception)
            {
                throw new LoginRedirectException(exception.Detail.SecurIdState, LoginLocation.NewPin);
            }
            catch (FaultException<NewPinRejectedFault>)
            {
                throw new LoginException("New pin was rejected.", LoginErrorType.NewPinRejected);
            }
            catch (FaultException<FinalLoginRequiredFault> exception)
            {
                throw new LoginRedirectException(exception.Detail.SecurIdState, LoginLocation.Default);
            }
            catch (FaultException<InvalidCookieFault> exception)
            {
                log.ErrorFormat("Web SSO Invalid cookie fault: {0}", exception, exception.Detail.Message);
                throw new LoginException("Web SSO Invalid cookie fault.", LoginErrorType.Other);
            }
            catch (FaultException<SystemFault> exception)
            {
                log.ErrorFormat("Web SSO system fault", exception);
                // Detail may be null, so the null-conditional keeps building the message from
                // throwing and leaves the text ending after the colon.
                throw new LoginException("Web SSO system fault: " + exception.Detail?.Message, LoginErrorType.Other);
            }
            catch (Exception exception)
            {
                log.ErrorFormat("Unexpected exception on Web SSO request", exception);
                // Anything not recognised above, such as transport or timeout errors, becomes a
                // generic Unknown error with the original exception kept as the inner exception.
                throw new LoginException("WebSSO Direct: Unexpected exception while sending WebSSO basic authentication request.", LoginErrorType.Unknown, exception);
            }
        }
    }
}
