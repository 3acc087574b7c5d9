/*
 * ApplyDefaultStateIfRequired returns a launch message for the one passed in, and
 * SaveDefaultWindowState stores window state preferences per app key. Both calls are asynchronous.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    internal interface IDefaultAppStateService
    {
        Task<ILaunchMessage> ApplyDefaultStateIfRequired(ILaunchMessage message);
        Task SaveDefaultWindowState(string appKey, AppWindowStatePreferences appWindowState);
    }
}
