using System.Collections.Generic;
using System.Threading.Tasks;

using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Synapse.Client.Provide
{
    /// <summary>
    /// Provider interface for Workspace actions coming from synapse 
    /// </summary>
    public interface IWorkspaceServiceProvider
    {
        /// <summary>
        /// Open a workspace based on a generated layout
        /// </summary>
        /// <param name="workspaceDto">The workspace layout</param>
        /// <param name="areaToAppKeyMapping">Mapping of areaId to appKey</param>
        /// <param name="areaToInnerLayoutMap">Mapping of areaId to inner layouts</param>
        /// <returns>Whether this is completed or not.</returns>
        Task OpenWorkspace(
            WorkspaceDto? workspaceDto, 
            KeyValuePair<string, string>[] areaToAppKeyMapping,
            KeyValuePair<string, string>[] areaToInnerLayoutMap);

        /// <summary>
        /// Activates the window with the specified ID.
        /// </summary>
        /// <param name="windowId">The window ID.</param>
        void ActivateWindow(UiKey windowId);

        /// <summary>
        /// Deletes the window with the specified ID.
        /// </summary>
        /// <param name="windowId">The window ID.</param>
        void DeleteWindow(UiKey windowId);

        /// <summary>
        /// Brings the workspace to front.
        /// </summary>
        /// <param name="workspaceId">The workspace ID.</param>
        void BringWorkspaceToFront(UiKey workspaceId);

        /// <summary>
        /// Saves the workspace.
        /// </summary>
        /// <param name="workspaceId">The workspace ID.</param>
        void SaveWorkspace(UiKey workspaceId);

        /// <summary>
        /// Opens a new tab.
        /// </summary>
        /// <param name="tab">The tab.</param>
        /// <param name="siblingOf">ID of the sibling tab / window.</param>
        /// <param name="appKey">the app key to load in the tab.</param>
        /// <returns>A task that, when complete, returns a <see cref="WindowReadyDto"/> describing the created window.</returns>
        Task<WindowReadyDto> OpenNewTab(TabDto tab, string siblingOf, string appKey);

        /// <summary>
        /// Opens a new area.
        /// </summary>
        /// <param name="area">The area.</param>
        /// <param name="relativeTo">ID of the area / tab / window relative to which the new area should be places.</param>
        /// <param name="keepHostSize">Preserves the size of the host.</param>
        /// <param name="relativePercentage">Relative percentage between the new area and the <paramref name="relativeTo"/> window.</param>
        /// <param name="target">The target.</param>
        /// <param name="appKey">the app key to load in the tab.</param>
        /// <returns>A task that, when complete, returns a <see cref="WindowReadyDto"/> describing the created window.</returns>
        Task<WindowReadyDto> OpenNewArea(
            TabDto area,
            UiKey relativeTo,
            bool keepHostSize,
            int relativePercentage,
            NewAreaTarget target,
            string appKey);

        /// <summary>
        /// Pins the window with the specified ID.
        /// </summary>
        /// <param name="windowId">The window ID.</param>
        void PinWindow(UiKey windowId);

        /// <summary>
        /// Unpins the window with the specified ID.
        /// </summary>
        /// <param name="windowId">The window ID.</param>
        void UnpinWindow(UiKey windowId);

        /// <summary>
        /// Changes the pinned order of the window with the specified ID.
        /// </summary>
        /// <param name="windowId">The window ID.</param>
        /// <param name="newPinnedIndex">New index of the window in the pinned bar.</param>
        void ChangeWindowPinnedOrder(UiKey windowId, int newPinnedIndex);

        /// <summary>
        /// Saves the windows with the specified IDs.
        /// </summary>
        /// <param name="windowIds">The window IDs.</param>
        Task<IEnumerable<UiKey>> SaveWindows(UiKey[] windowIds);

        /// <summary>
        /// Deletes the with the specified IDs without considering if it is dirty.
        /// </summary>
        /// <param name="windowIds">The ids of the windows.</param>
        void ForceDeleteWindows(UiKey[] windowIds);

        /// <summary>
        /// Closes the window with the specified ID.
        /// </summary>
        /// <param name="windowId">The window ID.</param>
        /// <param name="force">Whether to close the window w/o checking if it is dirty.</param>
        void CloseWindow(UiKey windowId, bool force);
    }
}
