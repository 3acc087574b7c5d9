/*
 * Derives an area UiKey from a Magneto app launch message.
 */
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    public interface IMagnetoAppLaunchMessageToAreaIdConverter
    {
        UiKey Convert(IMagnetoAppLaunchMessage message);
    }
}
