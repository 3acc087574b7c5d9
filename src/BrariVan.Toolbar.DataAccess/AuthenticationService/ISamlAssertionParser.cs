/*
 * Turns a SAML string into a SamlAssertionToken.
 */
namespace BrariVan.Toolbar.DataAccess.AuthenticationService
{
    public interface ISamlAssertionParser
    {
        SamlAssertionToken Parse(string saml);
    }
}
