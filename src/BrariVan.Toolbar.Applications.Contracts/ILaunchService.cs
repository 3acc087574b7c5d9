using System.Threading.Tasks;

namespace BrariVan.Toolbar.Applications.Contracts
{
    /// <summary>
    /// Responsible for launching the apps from menus or any other place outside of MyApps.
    /// </summary>
    public interface ILaunchService
    {
        /// <summary>
        /// Launches and returns the running application.
        /// </summary>
        Task<IRunningApplication> LaunchApp(ILaunchable launchable, LaunchParameters launchParameters);
        /// <summary>
        /// Resolves the app by key before launching.
        /// </summary>
        Task<IRunningApplication> LaunchApp(string appKey, LaunchParameters launchParameters);
        /// <summary>
        /// Returns the launch error, or null if the launch succeeded, instead of throwing.
        /// </summary>
        Task<System.Exception> LaunchAppWithErrorHandling(ILaunchable launchable, LaunchParameters launchParameters);
        /// <summary>
        /// The outer task completes when the launch has started; the inner task yields the eventual
        /// error.
        /// </summary>
        Task<Task<System.Exception>> StartAppLaunchWithErrorHandling(ILaunchable launchable, LaunchParameters launchParameters);
        Task<System.Exception> LaunchAppWithErrorHandling(string appKey, LaunchParameters launchParameters);      
    }
}
