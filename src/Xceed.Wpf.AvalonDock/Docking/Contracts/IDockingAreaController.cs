/*
 * Controls one docking area. It observes its container region, originates DockingAreaStateV2
 * state, exposes the tab pane view model, and asynchronously creates a new tabs pane from a
 * request, returning its key.
 */
#nullable enable
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.Modularity.Controllers;

namespace Xceed.Wpf.AvalonDock.Docking.Contracts
{
    public interface IDockingAreaController :
        IContainerRegionObserver,
        IStateOriginator<DockingAreaStateV2>
    {
        ITabRegionPaneViewModel TabRegionPaneViewModel { get; }
        System.Threading.Tasks.Task<BrariVan.Shell.Contracts.Modularity.UiKey> CreateTabsPane(GarlaTro.Magneto.RemoteTabs.Contracts.OpenNewAreaRequest request);
    }
}
