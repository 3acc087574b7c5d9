/*
 * Contract that closes a window by key after confirmation. It returns void rather than a task.
 */
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    internal interface IWindowCloseWithConfirmationCommand
    {
        void Execute(UiKey windowId, IWorkspaceManagerState state);
    }
}
