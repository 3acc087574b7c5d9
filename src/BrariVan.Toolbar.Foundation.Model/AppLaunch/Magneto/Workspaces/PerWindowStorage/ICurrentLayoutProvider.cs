/*
 * Synchronous accessor that returns the current layout as a LayoutDto.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation.Logging;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
    public interface ICurrentLayoutProvider
    {
        LayoutDto GetCurrentLayout();
    }
}
