/*
 * Contract that opens a list of tab strips inside an existing window component. It returns a
 * window build context describing what was built.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceContexts;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    internal interface IOpenTabStripsCommand
    {
        Task<WindowBuildContext> Execute(IWorkspaceManagerState state, IUiComponent windowComponent, IList<TabsAreaDto> tabStrips);
    }
}
