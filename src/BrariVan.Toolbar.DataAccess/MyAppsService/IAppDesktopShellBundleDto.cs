/*
 * A desktop shell bundle: its entry points and whether it supports workspaces.
 */
using BrariVan.Toolbar.DataAccess.MyAppsService;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public interface IAppDesktopShellBundleDto
    {
        IAppDesktopShellBundleEntryPointDto[] EntryPoints { get; }

        bool SupportsWorkspaces { get; }
    }
}
