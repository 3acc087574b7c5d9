/*
 * Contract that starts a window that is not currently loaded, identified by its key.
 */
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    internal interface IRunUnloadedWindowCommand
    {
        Task Execute(IWorkspaceManagerState state, UiKey windowId);
    }
}
