/*
 * Lists the browser container choices; an unset field holds Default, the zero value.
 */
namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web
{
    public enum BrowserContainerType
    {
        Default,

        DesktopShell
    }
}
