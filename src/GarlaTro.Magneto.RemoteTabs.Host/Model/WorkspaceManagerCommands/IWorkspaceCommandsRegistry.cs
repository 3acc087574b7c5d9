/*
 * Single access point through which workspace code obtains each command implementation, one
 * read-only property per command contract. Callers take a command from here and then invoke its
 * Execute method, usually passing the IWorkspaceManagerState they hold. As a result, workspace
 * logic depends only on these contracts and not on the concrete command classes. The registry
 * exposes getters only, so which instance backs each property is decided by the implementing
 * class.
 */
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands
{
    internal interface IWorkspaceCommandsRegistry
    {
        /// <summary>
        /// Window lifecycle commands come first in this group: opening, starting unloaded windows,
        /// saving and exiting.
        /// </summary>
        IOpenWindowCommand OpenWindowCommand { get; }
        IRunUnloadedWindowCommand RunUnloadedWindowCommand { get; }
        ISaveCommand SaveCommand { get; }
        IExitCommand ExitCommand { get; }
        IShowRibbonWindowCommand ShowRibbonWindowCommand { get; }
        IOpenAreaCommand OpenAreaCommand { get; }
        IOpenNewTabCommand OpenNewTabCommand { get; }
        ISaveWindowCommand SaveWindowCommand { get; }
        ICollectRunningLayoutCommand CollectRunningLayoutCommand { get; }
        IShareLayoutCommand ShareLayoutCommand { get; }
        /// <summary>
        /// Drop-in and drop-out both take a version and the moved tab keys, so a caller can hand
        /// the same drag data to either command.
        /// </summary>
        IWindowDropInCommand WindowDropInCommand { get; }
        IWindowDropOutCommand WindowDropOutCommand { get; }
        ICloseAllWindowsCommand CloseAllWindowsCommand { get; }
        IUpdatePinnedStateCommand UpdatePinnedStateCommand { get; }
        IRenameWindowCommand RenameWindowCommand { get; }
        IExitWorkspaceWithConfirmationCommand ExitWorkspaceWithConfirmationCommand { get; }
        IRevertToSavedLayoutCommand RevertToSavedLayoutCommand { get; }
        IRemoveWindowWithConfirmationCommand RemoveWindowWithConfirmationCommand { get; }
        IRemoveWindowsWithoutConfirmationCommand RemoveWindowsWithoutConfirmationCommand { get; }
        ITabCloseCommand TabCloseCommand { get; }
        ICloseOtherTabsCommand CloseOtherTabsCommand { get; }
        IWindowCloseWithConfirmationCommand WindowCloseWithConfirmationCommand { get; }
        ICloseWorkspaceCommand CloseWorkspaceCommand { get; }
        IRemoveSavedWindowCommand RemoveSavedWindowCommand { get; }
        IDiscardAndCloseWindowCommand DiscardAndCloseWindowCommand { get; }

        /// <summary>
        /// This group covers the What's New commands, which take argument objects rather than
        /// manager state. It also holds the layout commands that act on a layout key with a parent
        /// window.
        /// </summary>
        IGetWhatsNewListCommand GetWhatsNewListCommand { get; }
        IMarkWhatsNewAsReadCommand MarkWhatsNewAsReadCommand { get; }
        ILoadWhatsNewImageCommand LoadWhatsNewImageCommand { get; }
        IRemoveLayoutWithConfirmationCommand RemoveLayoutWithConfirmationCommand { get; }
        IRenameLayoutCommand RenameLayoutCommand { get; }
        ISaveAsLayoutCommand SaveAsLayoutCommand { get; }
    }
}
