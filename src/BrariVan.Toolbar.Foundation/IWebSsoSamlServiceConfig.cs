/*
 * Holds the URL, user name and key for the WebSSO SAML service.
 */
namespace BrariVan.Toolbar.Foundation
{
    public interface IWebSsoSamlServiceConfig
    {
        string Url { get; }
        string UserName { get; }
        string Key { get; }
    }
}
