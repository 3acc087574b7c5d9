/*
 * Contract that removes a saved window by key and reports the outcome as a bool.
 */
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    internal interface IRemoveSavedWindowCommand
    {
        Task<bool> Execute(IWorkspaceManagerState state, UiKey windowId);
    }
}
