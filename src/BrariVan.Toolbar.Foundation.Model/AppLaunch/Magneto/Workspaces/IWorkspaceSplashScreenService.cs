using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    /// <summary>
    /// Provides an ability to show and close a workspace restoring progress splash screen.
    /// </summary>
    public interface IWorkspaceSplashScreenService
    {
        /// <summary>
        /// Shows the restore splash screen and returns a tracker through which progress is
        /// reported.
        /// </summary>
        Task<ISplashScreenProgressTracker> ShowSplashScreen(IMagnetoAppLaunchMessage launchMessage);
    }
}
