/*
 * Launches an app instance from a launch message and launching state, with cancellation, and
 * returns the running application. HoldOn and ResumeLaunch both take an app instance id, and
 * ResumeLaunch also receives a task-returning launch function. The splash screen is raised by a
 * separate call.
 */
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    internal interface IAppInstanceLauncher
    {
        Task<IRunningApplication> LaunchAsync(
            ILaunchMessage launchMessage,
            IAppLaunchingState appLaunchingState,
            CancellationToken cancellationToken);

        void BringSplashScreenToFront();
        Task HoldOn(string appInstanceId);
        void ResumeLaunch(string appInstanceId, System.Func<System.Threading.Tasks.Task> launchFunc);
    }
}
