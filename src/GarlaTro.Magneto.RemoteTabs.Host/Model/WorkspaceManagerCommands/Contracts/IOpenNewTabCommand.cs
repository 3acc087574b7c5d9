/*
 * Contract that opens a tab described by a DTO, placed relative to the given key, and returns an
 * area response.
 */
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    internal interface IOpenNewTabCommand
    {
        Task<OpenNewAreaResponse> Execute(IWorkspaceManagerState state, TabDto newTab, UiKey nextTo);
    }
}
