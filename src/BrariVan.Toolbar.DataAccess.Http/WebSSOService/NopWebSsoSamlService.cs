/*
 * IWebSsoSamlService implementation whose every member throws NotImplementedException. Any
 * authentication or browser SSO URL request routed to it fails at once with that exception,
 * whatever arguments are passed.
 */
using System;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.DataAccess.Http.WebSSOService
{
    [ManualRegistration]
    public class NopWebSsoSamlService : IWebSsoSamlService
    {
        public WebSsoAuthenticationResponse AuthenticateBasic(string username, string password)
        {
            throw new NotImplementedException();
        }

        public WebSsoAuthenticationResponse AuthenticateSecurId(string username, string password, string securIdState)
        {
            throw new NotImplementedException();
        }

        public WebSsoAuthenticationResponse AuthenticateNortenoSoftToken(string username, string otp)
        {
            throw new NotImplementedException();
        }

        public WebSsoAuthenticationResponse AuthenticateCookie(string ctToken)
        {
            throw new NotImplementedException();
        }

        public WebSsoAuthenticationResponse AuthenticateVascoDigipass(string username, string password)
        {
            throw new NotImplementedException();
        }

        public string GetBrowserSSOUrl(string saml, string targetUrl)
        {
            throw new NotImplementedException();
        }
    }
}
