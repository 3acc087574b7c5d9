/*
 * Container choice for a browser app: default or desktop shell.
 */
namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public enum BrowserContainerTypeDto
    {
        Default,
        DesktopShell
    }
}
