/*
 * Authentication method types found in a SAML assertion, plus Unknown.
 */
namespace BrariVan.Toolbar.DataAccess.AuthenticationService
{
    public enum SamlAuthenticationType
    {
        Unknown,
        Kerberos,
        Password,
        TimeSyncToken,
        TlsClient
    }
}
