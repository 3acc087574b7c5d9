using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation.Workspaces;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    /// <summary>
    /// Launches apps, or shows placeholder screens, inside workspace areas.
    /// </summary>
    internal interface IInAreaAppLauncher
    {
        /// <summary>
        /// This is a main launching method.
        /// Given descriptor's content determines what launcher will be respinsible for launching. Depending on it's type
        /// there will be launch into:
        /// - Empty frame/tab if app launching is based on <see cref="ISingleRunningApplication">single running application </see>strategy;
        /// - Separate process if app launching is based on <see cref="IMultiRunningApplication">multi running application</see>;
        /// - Show navigation screen;
        /// - Show switching activity screen.
        /// <param name="areaKey">Area ui key.</param>
        /// <param name="appAreaDescriptor">
        /// Launching application descriptor. Can be:
        ///     * <see cref="IRunningApplication"/> to launch app from the running application
        ///     * <see cref="IApp"/> to launch app from the application model
        ///     * <see cref="IPlacehholderScreenInfo"/> to show a placeholder screen
        /// </param>
        /// <param name="referrer">
        /// List of possible launch reffereris. (Will be sent to the product server so the developers can analyse how many people started an application or a frame);
        /// </param>
        /// <param name="needsActivation">Indicates if ours responses to user interacion with the area menu.</param>
        /// </summary>

        Task<InAreaLaunchResult> LaunchAppInArea(
            UiKey areaKey,
            AppAreaDescriptor appAreaDescriptor,
            LaunchReferrer referrer,
            bool needsActivation);

        /// <summary>
        /// This method launches(or attaches to) a tab for single running app or a process in common scenario via provided launch parameters
        /// </summary>
        /// <param name="appKey">Application key of the app which will be launched</param>
        /// <param name="launchParameters">Launch parameters</param>
        /// <returns>returns area id where app was launched</returns>
        Task<InAreaLaunchResult> LaunchAppInArea(string appKey, LaunchParameters launchParameters);

        /// <param name="activate">Indicates if the overlay-message has to automatically gain focus</param>
        Task ShowNavigationScreen(
            UiKey newTabAreaId,
            bool activate,
            bool showOnlyIfAreaPrepared = false);
    }
}
