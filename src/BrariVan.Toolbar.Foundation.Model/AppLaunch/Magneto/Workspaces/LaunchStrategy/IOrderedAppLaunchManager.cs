using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LaunchStrategy
{
    /// <summary>
    /// Represents launches app for given area in priority order
    /// </summary>
    public interface IOrderedAppLaunchManager
    {
        /// <summary>
        /// Launches given apps in priority order
        /// </summary>
        /// <param name="launchRequests">Map of apps keys ordered by priority for given area</param>
        Task LaunchApps(
            IEnumerable<LaunchTask<UiKey?>> launchRequests);

        /// <summary>
        /// Launches given apps in provided order
        /// </summary>
        /// <param name="launchRequests">Sequence of app launchtasks</param>
        Task LaunchAppsWithoutStrategy(
            IEnumerable<LaunchTask<string>> launchRequests);

        /// <summary>
        /// Launches app that's ready to be launched
        /// </summary>
        /// <param name="key">app key to identify in queue(magneto area id)</param>
        /// <param name="launchAppFunc">action that launches an app</param>
        Task LaunchApp(string key, System.Func<Task> launchAppFunc);

        /// <summary>
        /// Launches app that's ready to be launched
        /// </summary>
        /// <param name="areaId">area id to identify in queue</param>
        /// <param name="launchAppFunc">action that launches an app</param>
        Task<T> LaunchApp<T>(UiKey areaId, System.Func<Task<T>> launchAppFunc);

        /// <summary>
        /// Launches app that's ready to be launched
        /// </summary>
        /// <param name="key">app key to identify in queue(magneto area id). could be null if app doesn't need to be preempted</param>
        /// <param name="launchAppFunc">action that launches an app</param>
        Task<T> LaunchApp<T>(string key, System.Func<Task<T>> launchAppFunc);

        /// <summary>
        /// Stops waiting for launch of specific app.
        /// </summary>
        /// <param name="launchTaskKey">LaunchTask name</param>
        Task StopWaitingForLaunch(string launchTaskKey);

        /// <summary>
        /// Sets top priority
        /// </summary>
        Task TrySetTopPriority(string launchTaskKey);
    }
}
