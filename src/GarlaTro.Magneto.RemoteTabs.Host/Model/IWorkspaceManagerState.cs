/*
 * Interfaces that let workspace commands work on the shared workspace manager without depending on
 * the concrete manager. IWorkspaceManagerState exposes several kinds of operations: opening
 * windows, and looking up the workspace context that owns a window or tab. It also covers watching
 * window, tab-move and tab-title events, and tracking windows and a workspace that are being
 * unloaded. Each command contract in this program receives it as a parameter.
 * IWorkspaceManagerWindowPositionStrategy keeps the placement of a new window separate from the
 * window-opening code.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceContexts;
using GarlaTro.UI.Windows;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    internal interface IWorkspaceManagerState
    {
        Task<WindowReadyDto[]> OpenWindowsInternal(OpenWindowsRequest openWindowsRequest);
        Task<WindowReadyDto> OpenNewWindow(WindowDto windowDto);
        WorkspaceContext GetActiveWorkspaceContext();
        /// <summary>
        /// Returns an object for use as a lock around workspace context access, so callers can
        /// synchronise on the same instance the manager uses.
        /// </summary>
        object GetWorkspaceContextSyncRoot();
        void WatchWorkspaceWindow(IUiComponent windowComponent);
        void WatchTabMovingBetweenWindows(UiKey tabAreaId);
        void ForceWindowClose(UiKey windowId);
        /// <summary>
        /// The out flag reports whether this call created a new unloading operation. The returned
        /// task can then be awaited whether or not this caller started it.
        /// </summary>
        Task TryRegisterUnloadingWorkspace(out bool operationCreated);
        Task GetWorkspaceUnloadingTask();
        void UnRegisterUnloadingWorkspace();
        /// <summary>
        /// Takes a snapshot of window keys so that a batch of windows can be marked and later
        /// unmarked with the same collection.
        /// </summary>
        void RegisterWindowsToBeUnloaded(IEnumerable<UiKey> workspaceWindowsSnapshot);
        void UnregisterWindowsToBeUnloaded(IEnumerable<UiKey> workspaceWindowsSnapshot);
        WorkspaceContext GetTabWorkspaceContext(UiKey tabId);
        void StartListenTabTitleChangedEvent(IUiComponent tabComponent);
        WorkspaceContext GetWindowWorkspace(UiKey windowId);
        /// <summary>
        /// Wraps an existing task together with a human-readable description, returning a task that
        /// runs inside the manager's action-tracking scope.
        /// </summary>
        Task WrapInWorkspaceActionsAwareScope(Task task, string actionDescription);
        void UnregisterWindowToBeUnloaded(UiKey windowId);
        void RegisterWindowToBeUnloaded(UiKey windowId);
        void SetCurrentLayout(UiKey newId, string newLayoutName);
        void UpdateLayouts(IDictionary<UiKey, string> dictionary);
    }

    internal interface IWorkspaceManagerWindowPositionStrategy
    {
        /// <summary>
        /// Applies a position to the given window, using the placement data carried in the window
        /// DTO.
        /// </summary>
        void SetWindowPosition(IWindow window, WindowDto windowDto);
    }
}
