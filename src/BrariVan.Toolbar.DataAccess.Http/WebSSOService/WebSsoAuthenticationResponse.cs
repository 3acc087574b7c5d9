/*
 * Carries a SAML assertion string. It can only be set through the constructor; the parameterless
 * constructor leaves it null.
 */
namespace BrariVan.Toolbar.DataAccess.Http.WebSSOService
{
    public class WebSsoAuthenticationResponse
    {
        public string Assertion { get; private set; }

        public WebSsoAuthenticationResponse(string assertion)
        {
            Assertion = assertion;
        }

        public WebSsoAuthenticationResponse()
        {
        }
    }
}
