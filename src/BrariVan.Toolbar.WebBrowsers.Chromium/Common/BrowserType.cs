/*
 * Enumerates four browser kinds: ordinary, preloaded, internal and popup.
 */
namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common
{
    public enum BrowserType
    {
        Ordinary,
        Preloaded,
        Internal,
        Popup
    }
}
