using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using System;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    /// <summary>
    /// Shows placeholder screens in areas.
    /// </summary>
    public interface IPlaceHolderService
    {
        /// <summary>
        /// Shows navigation screen in area
        /// </summary>
        /// <param name="areaId">Area to show the screen</param>
        /// <param name="activate">Indicates if the overlay-message has to automatically gain focus</param>
        /// <param name="showOnlyIfAreaPrepared">
        /// Show only if there is an area with current id and it's ready to load in loadingQueue.
        /// This parameter is used by the new Magneto workspace restoring strategy,
        /// wherein it is necessary to avoid showing placeholders in areas, for which the application is not prepared to launch.
        /// </param>
        Task ShowNavigationScreen(UiKey areaId, bool activate, bool showOnlyIfAreaPrepared = false);

        /// <summary>
        /// Shows application already launched in area screen
        /// </summary>
        /// <param name="areaId">Area to show the screen</param>
        /// <param name="appKey">Application id being launched</param>
        /// <param name="activate">Indicates if the overlay-message has to automatically gain focus</param>
        /// <param name="showOnlyIfAreaPrepared">
        /// Show only if there is an area with current id and it's ready to load in loadingQueue.
        /// This parameter is used by the new Magneto workspace restoring strategy,
        /// wherein it is necessary to avoid showing placeholders in areas, for which the application is not prepared to launch.
        /// </param>
        Task ShowAppAlreadyLaunchedScreen(UiKey areaId, string appKey, bool activate, bool showOnlyIfAreaPrepared = false);

        /// <summary>
        /// Shows insufficient permissions screen
        /// </summary>
        /// <param name="areaId">Area to show the screen</param>
        /// <param name="appKey">Application id being launched</param>
        /// <param name="activate">Indicates if the overlay-message has to automatically gain focus</param>
        /// <param name="showOnlyIfAreaPrepared">
        /// Show only if there is an area with current id and it's ready to load in loadingQueue.
        /// This parameter is used by the new Magneto workspace restoring strategy,
        /// wherein it is necessary to avoid showing placeholders in areas, for which the application is not prepared to launch.
        /// </param>
        Task ShowInsufficientPermissionScreen(
            UiKey areaId,
            string appKey,
            bool activate,
            PlaceHolderContext placeHolderContext,
            bool showOnlyIfAreaPrepared = false);

        /// <summary>
        /// Shows session expired screen
        /// </summary>
        /// <param name="areaId">Area to show the screen</param>
        /// <param name="userName">User name affected by session expiration</param>
        /// <param name="restart">Restarts toolbox via restarting dispatcher</param>
        /// <param name="onClosed">Closes the whole toolbox by enqueueing corresponding action</param>
        /// <param name="activate">Shows and sets focus</param>
        /// <param name="showOnlyIfAreaPrepared">
        /// Show only if there is an area with current id and it's ready to load in loadingQueue.
        /// This parameter is used by the new Magneto workspace restoring strategy,
        /// wherein it is necessary to avoid showing placeholders in areas, for which the application is not prepared to launch.
        /// </param>
        Task ShowSessionExpiredScreen(UiKey areaId, string userName, Action restart, Action onClosed, bool activate = true, bool showOnlyIfAreaPrepared = false);
    }
}
