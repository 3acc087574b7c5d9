/*
 * Synchronous web SSO calls, one per login method, each returning a WebSsoAuthenticationResponse,
 * plus a call that builds a browser SSO URL from a SAML and a target URL.
 */
namespace BrariVan.Toolbar.DataAccess.Http.WebSSOService
{
    public interface IWebSsoSamlService
    {
        WebSsoAuthenticationResponse AuthenticateBasic(string username, string password);

        WebSsoAuthenticationResponse AuthenticateSecurId(string username, string password, string securIdState);

        WebSsoAuthenticationResponse AuthenticateNortenoSoftToken(string username, string otp);

        WebSsoAuthenticationResponse AuthenticateCookie(string ctToken);

        WebSsoAuthenticationResponse AuthenticateVascoDigipass(string username, string password);

        string GetBrowserSSOUrl(string saml, string targetUrl);
    }
}
