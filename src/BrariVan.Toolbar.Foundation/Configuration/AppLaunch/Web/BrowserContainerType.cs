/*
 * Enumerates the two browser container kinds, Default and DesktopShell.
 */
namespace BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web
{
    public enum BrowserContainerType
    {
        Default,
        DesktopShell
    }
}
