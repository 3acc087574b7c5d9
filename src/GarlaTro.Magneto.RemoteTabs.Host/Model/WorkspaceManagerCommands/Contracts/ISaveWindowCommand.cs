/*
 * Contract that saves one window by key and returns its layout data.
 */
using System.Threading.Tasks;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    internal interface ISaveWindowCommand
    {
        Task<WindowLayoutData> Execute(IWorkspaceManagerState state, UiKey windowId);
    }
}
