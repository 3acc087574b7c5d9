/*
 * Contract for closing the tab area with the given key in a workspace context. Its signature
 * matches the close-other-tabs contract.
 */
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceContexts;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    internal interface ITabCloseCommand
    {
        void Execute(UiKey areaId, WorkspaceContext workspaceContext, bool force);
    }
}
