using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    /// <summary>
    /// One step in the launch pipeline. A step may run with no progress tracker and no window
    /// context, so it must not depend on either.
    /// </summary>
    public interface ILaunchStep
    {
        /// <summary>
        /// Perform steps required before launching. Can be called even if neither progress tracker nor wpf window context is available.
        /// </summary>
        Task<StepResult> Perform(
            
            ILaunchMessage launchMessage,
            IAppLaunchingState appLaunchingState,
            ISplashScreenProgressTracker progressTracker,
            CancellationToken cancellationToken);
    }
}
