/*
 * The Electron-specific part of an app: its version alias.
 */
namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public interface IAppElectronDto
    {
        string ElectronVersionAlias { get; }
    }
}
