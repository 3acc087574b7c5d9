/*
 * Asynchronous contract that runs the close operation for one window, identified by key.
 */
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    internal interface IWindowCloseOperationCommand
    {
        Task Execute(IWorkspaceManagerState state, UiKey windowId);
    }
}
