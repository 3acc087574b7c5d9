/*
 * Maps a Magneto app launch message to the UI key of its area by wrapping the message's
 * AppInstanceId, so the instance id serves as the area id.
 */
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    [ManualRegistration]
    public class MagnetoAppLaunchMessageToAreaIdConverter : IMagnetoAppLaunchMessageToAreaIdConverter
    {
        public UiKey Convert(IMagnetoAppLaunchMessage message)
        {
            return UiKey.Create(message.AppInstanceId);
        }
    }
}
