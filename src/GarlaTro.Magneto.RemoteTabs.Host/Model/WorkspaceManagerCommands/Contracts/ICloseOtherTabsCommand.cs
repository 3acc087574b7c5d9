/*
 * Contract for closing the tabs in a workspace context other than the given area. The force flag
 * is passed through to the implementation.
 */
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceContexts;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    internal interface ICloseOtherTabsCommand
    {
        void Execute(UiKey areaId, WorkspaceContext workspaceContext, bool force);
    }
}
