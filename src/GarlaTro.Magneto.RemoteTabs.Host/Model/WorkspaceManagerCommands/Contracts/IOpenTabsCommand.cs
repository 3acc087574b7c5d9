/*
 * Contract that opens a list of tabs inside one tab-strip component. It returns a tab-strip build
 * context for the result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceContexts;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts
{
    internal interface IOpenTabsCommand
    {
        Task<TabStripBuildContext> Execute(IWorkspaceManagerState state, IUiComponent inTabStripUiComponent, IList<TabDto> tabs);
    }
}
