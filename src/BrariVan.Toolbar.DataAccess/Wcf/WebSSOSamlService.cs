/*
 * Wraps the generated WebSSO SAML SOAP client behind IWebSsoSamlService. WebSSOSamlFactory builds
 * a client over HTTPS with username credentials taken from the toolbar environment config.
 * WebSsoSamlService creates that client lazily on its first call and forwards each operation,
 * returning the assertion wrapped in WebSsoAuthenticationResponse, or a plain URL string. Every
 * exception from a call goes through WebSsoExceptionConverter, which turns known SOAP faults into
 * a LoginException with an error type or a LoginRedirectException carrying the server's state
 * string and next login step; anything else becomes a connectivity LoginException.
 */
namespace BrariVan.Toolbar.DataAccess.Wcf
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Text;
    using AuthenticationService;
    using Foundation;
    using Http.WebSSOService;
    using global::Common.Logging;

    /// <summary>
    /// Converts WebSso exceptions to LoginExceptions.
    /// </summary>
    static class WebSsoExceptionConverter
    {
        /// <summary>
        /// Converts a WebSso exception to a LoginException.
        /// </summary>
        /// <param name="exception">The exception to convert.</param>
        /// <param name="log">Logger to be used.</param>
        /// <returns>Converted exceptions.</returns>
        public static Exception Convert(Exception exception, ILog log)
        {
            // Checks run in order and the first matching fault type decides the result. These
            // plain cases carry only a message and error type, while the redirect cases below also
            // pass on the state string from the fault detail.
            if (exception is FaultException<PasswordExpiredFault>)
            {
                return new LoginException("User password has expired.", LoginErrorType.PasswordExpired);
            }

            if (exception is FaultException<AccountLockedFault>)
            {
                return new LoginException("User account is locked.", LoginErrorType.AccountLocked);
            }

            if (exception is FaultException<IllegalUserFault>)
            {
                return new LoginException("User provided invalid credentials.", LoginErrorType.InvalidCredentials);
            }

            var nextTokenRequired = exception as FaultException<NextTokenRequiredFault>;
            if (nextTokenRequired != null)
            {
                // The SecurIdState from the detail can be sent back through AuthenticateSecurId's
                // securIdState argument to continue the same login; LoginLocation selects which
                // step comes next.
                return new LoginRedirectException(nextTokenRequired.Detail.SecurIdState, LoginLocation.NextToken);
            }

            var newPinRequired = exception as FaultException<NewPinRequiredFault>;
            if (newPinRequired != null)
            {
                return new LoginRedirectException(newPinRequired.Detail.SecurIdState, LoginLocation.NewPin);
            }

            if (exception is FaultException<NewPinRejectedFault>)
            {
                return new LoginException("New pin was rejected.", LoginErrorType.TooLongPasscode);
            }

            var finalLoginRequired = exception as FaultException<FinalLoginRequiredFault>;
            if (finalLoginRequired != null)
            {
                // A final-login fault also redirects with its state string, but to the Default
                // location.
                return new LoginRedirectException(finalLoginRequired.Detail.SecurIdState, LoginLocation.Default);
            }

            var invalidState = exception as FaultException<InvalidCookieFault>;
            if (invalidState != null)
            {
                log.ErrorFormat("Web SSO Invalid cookie fault: {0}", invalidState, invalidState.Detail.Message);
                return new LoginException("Web SSO Invalid cookie fault.", LoginErrorType.Unknown);
            }

            var systemFault = exception as FaultException<SystemFault>;
            if (systemFault != null)
            {
                log.ErrorFormat("Web SSO system fault", systemFault);
                // Detail may be null; the null-conditional then leaves only the prefix, giving
                // "Web SSO system fault: ".
                return new LoginException("Web SSO system fault: " + systemFault.Detail?.Message, LoginErrorType.Unknown);
            }

            // Any other exception ends up here, including transport errors and fault types not
            // listed above. It is wrapped as a connectivity error with the original kept as the
            // inner exception. The message names basic authentication even when another operation
            // failed.
            log.ErrorFormat("Unexpected exception on Web SSO request", exception);
            return new LoginException("WebSSO Direct: Unexpected exception while sending WebSSO basic authentication request.", LoginErrorType.ConnectivityError, exception);
        }
    }

    /// <summary>
    /// The module registers this type explicitly as IWebSSOSamlFactory.
    /// </summary>
    [ManualRegistration]
    internal class WebSSOSamlFactory:IWebSSOSamlFactory
    {
        private static readonly ILog Log = LogManager.GetLogger<WebSSOSamlFactory>();
        private readonly Foundation.ToolbarContext.IToolbarContext _toolbarContext;

        public WebSSOSamlFactory(Foundation.ToolbarContext.IToolbarContext toolbarContext)
        {
            _toolbarContext = toolbarContext;
        }

        /// <summary>
        /// Each call builds a new binding and client. In a CustomBinding the order of the elements
        /// matters: security comes first, then message encoding, and the transport must be last.
        /// </summary>
        public WebSSOSaml Create()
        {
            var binding = new CustomBinding();

            // The username and password travel in the SOAP security header, while HTTPS protects
            // the message. With the timestamp switched off, that header carries no Timestamp
            // element.
            var security = SecurityBindingElement.CreateUserNameOverTransportBindingElement();
            security.IncludeTimestamp = false;
            binding.Elements.Add(security);
            binding.Elements.Add(new TextMessageEncodingBindingElement(MessageVersion.Soap11, Encoding.UTF8)); //AKADEL-2350 add UTF8 explicitly
            // Streamed transfer sends and receives message bodies as streams instead of buffering
            // each message whole.
            binding.Elements.Add(new HttpsTransportBindingElement { TransferMode = TransferMode.Streamed }); // !!important streaming!!

            // Url, UserName and Key are read from the current environment on every Create. A
            // service that already holds a client keeps using the values it was built with.
            var webSsoSamlServiceConfig = _toolbarContext.Location.Environment.WebSsoSamlServiceConfig;
            var endpoint = new EndpointAddress(webSsoSamlServiceConfig.Url);

            Log.InfoFormat("Creating WebSSO-saml service client to '{0}'", endpoint);
            // The config Key is used as the password of the client credentials.
            return new WebSSOSamlClient(binding, endpoint)
            {
                ClientCredentials = {UserName = {UserName = webSsoSamlServiceConfig.UserName, Password = webSsoSamlServiceConfig.Key}}
            };
        }
    }

    [ManualRegistration]
    internal class WebSsoSamlService : DataAccess.Http.WebSSOService.IWebSsoSamlService
    {
        private static readonly ILog Log = LogManager.GetLogger<WebSsoSamlService>();
        /// <summary>
        /// Lazy means the client and its binding are built only on first use; after that one client
        /// serves every call on this service instance. With the default thread-safety mode,
        /// concurrent first calls still create only one client.
        /// </summary>
        private readonly Lazy<WebSSOSaml> _webSSOSamlLazy;

        private WebSSOSaml WebSSOSaml => _webSSOSamlLazy.Value;

        public WebSsoSamlService(IWebSSOSamlFactory webSSOSamlFactory)
        {
            // Passing the method group delays Create until the first access. That access happens
            // inside each method's try block, so a failure while creating the client is also
            // converted. Lazy caches a thrown exception and rethrows it on later accesses.
            _webSSOSamlLazy = new Lazy<WebSSOSaml>(webSSOSamlFactory.Create);
        }

        public DataAccess.Http.WebSSOService.WebSsoAuthenticationResponse AuthenticateBasic(string username, string password)
        {
            try
            {
                // This calls the request/response form of the contract directly rather than the
                // string helpers on WebSSOSamlClient; only the response's Assertion is kept.
                return new DataAccess.Http.WebSSOService.WebSsoAuthenticationResponse(WebSSOSaml.AuthenticateBasic(new AuthenticateBasicRequest(
                                                                                                               username,
                                                                                                               password)).Assertion);
            }
            catch (Exception e)
            {
                // Callers see a LoginException or LoginRedirectException instead of the WCF fault.
                // The original exception survives as the inner exception only in the fallback
                // case.
                throw WebSsoExceptionConverter.Convert(e, Log);
            }
        }

        public DataAccess.Http.WebSSOService.WebSsoAuthenticationResponse AuthenticateSecurId(string username, string password, string securIdState)
        {
            try
            {
                // securIdState carries the state string returned by a NextToken or NewPin
                // redirect, so the server can continue that multi-step login.
                return new DataAccess.Http.WebSSOService.WebSsoAuthenticationResponse(WebSSOSaml.AuthenticateSecurId(new AuthenticateSecurIdRequest(
                                                                                                                          username,
                                                                                                                          password,
                                                                                                                          securIdState)).Assertion);
            }
            catch (Exception e)
            {
                throw WebSsoExceptionConverter.Convert(e, Log);
            }
        }

        public DataAccess.Http.WebSSOService.WebSsoAuthenticationResponse AuthenticateNortenoSoftToken(string username, string otp)
        {
            try
            {
                return new DataAccess.Http.WebSSOService.WebSsoAuthenticationResponse(WebSSOSaml.AuthenticateNortenoSoftToken(new AuthenticateNortenoSoftTokenRequest(
                                                                                                                              username,
                                                                                                                              otp)).Assertion);
            }
            catch (Exception e)
            {
                throw WebSsoExceptionConverter.Convert(e, Log);
            }
        }

        public DataAccess.Http.WebSSOService.WebSsoAuthenticationResponse AuthenticateCookie(string ctToken)
        {
            try
            {
                // ctToken is sent as the request's Cookie field.
                return new DataAccess.Http.WebSSOService.WebSsoAuthenticationResponse(WebSSOSaml.AuthenticateCookie(new AuthenticateCookieRequest(ctToken)).Assertion);
            }
            catch (Exception e)
            {
                throw WebSsoExceptionConverter.Convert(e, Log);
            }
        }

        public DataAccess.Http.WebSSOService.WebSsoAuthenticationResponse AuthenticateVascoDigipass(string username, string password)
        {
            try
            {
                // The password parameter becomes the request's OTP.
                return new DataAccess.Http.WebSSOService.WebSsoAuthenticationResponse(WebSSOSaml.AuthenticateVascoDigipass(new AuthenticateVascoDigipassRequest(
                                                                                                                                username,
                                                                                                                                password)).Assertion);
            }
            catch (Exception e)
            {
                throw WebSsoExceptionConverter.Convert(e, Log);
            }
        }

        public string GetBrowserSSOUrl(string saml, string targetUrl)
        {
            try
            {
                // The SSO URL is returned as a bare string, not wrapped. A failure still goes
                // through the same converter, so it surfaces as a login exception.
                return WebSSOSaml.GetBrowserSSOUrl(new GetBrowserSSOUrlRequest(saml, targetUrl)).SSOUrl;
            }
            catch (Exception e)
            {
                throw WebSsoExceptionConverter.Convert(e, Log);
            }
        }
    }
}
