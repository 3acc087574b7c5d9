/*
 * Enumerates three kinds of IE browser: ordinary, popup and authentication.
 */
namespace BrariVan.Toolbar.WebBrowsers.IE.Host
{
    internal enum IEBrowserType
    {
        Ordinary,
        Popup,
        Authentication
    }
}
