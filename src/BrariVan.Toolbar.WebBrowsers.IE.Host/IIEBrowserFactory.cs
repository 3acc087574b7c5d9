/*
 * Creates IE browsers by id, either ordinary or for authentication.
 */
namespace BrariVan.Toolbar.WebBrowsers.IE.Host
{
    internal interface IIEBrowserFactory
    {
        IEBrowser Create(int id);
        IEBrowser CreateAuthenticationBrowser(int id);
    }
}
