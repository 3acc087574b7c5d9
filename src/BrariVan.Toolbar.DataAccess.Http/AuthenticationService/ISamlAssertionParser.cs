/*
 * Contract that turns SAML text into a SamlAssertionToken holding its parsed fields.
 */
using System.Security;
using Common.Logging;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService
{
    public interface ISamlAssertionParser
    {
        SamlAssertionToken Parse(string saml);
    }
}
