/*
 * Contract for leaving the workspace after asking the user. The dialog kind chooses between plain
 * shutdown and switching to another layout or to a new one.
 */
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    /// <summary>
    /// Shutdown is pinned to zero, so it is the default value of this enum and the default dialog
    /// type of Execute.
    /// </summary>
    internal enum CloseLayoutDialogType
    {
        Shutdown = 0,
        SwitchToAnotherLayout,
        SwitchToNewLayout
    }

    internal interface IExitWorkspaceWithConfirmationCommand
    {
        /// <summary>
        /// Returns a bool result. The parent window key may be null.
        /// </summary>
        Task<bool> Execute(IWorkspaceManagerState state, UiKey? parentWindowId, bool requestShutdown, CloseLayoutDialogType layoutDialogType = CloseLayoutDialogType.Shutdown);
    }
}
