/*
 * Tracks the UI components held in one docking area, together with their layout elements under the
 * area's root model. Components can be inserted, removed, detached so they can move elsewhere, or
 * accepted when dropped in. The registry also originates DockingAreaStateV2 state and creates new
 * tabs panes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Contracts.Layout;
using Xceed.Wpf.AvalonDock.Docking.Contracts;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock.Docking
{
    internal interface IDockingAreaUiComponentElementRegistry : 
        IStateOriginator<DockingAreaStateV2>
    {
        IDockingAreaRootLayoutElement DockingAreaRootLayoutModel { get; }

        Task InsertItem(IUiComponent contentId, object content);

        Task RemoveItem(IUiComponent componentToRemove);

        /// <summary>
        /// Returns the same element type that AcceptDroppedComponent takes, so detached components
        /// can be handed straight to an area that accepts them.
        /// </summary>
        IEnumerable<UiComponentDockingLayoutElement> DetachContainedComponents();

        Task AcceptDroppedComponent(IEnumerable<UiComponentDockingLayoutElement> droppedComponents);

        /// <summary>
        /// When the caller gives no source, the close is reported as CloseActionSource.Undefined.
        /// </summary>
        void CloseLayoutAnchorable(
            LayoutAnchorable element,
            CloseActionSource actionSource = CloseActionSource.Undefined);

        /// <summary>
        /// Gives the parent region controller to use when the component inside the given layout
        /// model is dropped out.
        /// </summary>
        IParentRegionController GetContainedComponentDropOutController(
            LayoutAnchorable componentContainerModel);
        
        /// <summary>
        /// Asks whether the given layout model holds the only component left in its window.
        /// </summary>
        bool IsTheOnlyComponentInsideWindow(LayoutAnchorable layoutModel);
        bool IsEmpty();
        Task<UiKey> CreateTabsPane(GarlaTro.Magneto.RemoteTabs.Contracts.OpenNewAreaRequest request);
        IUiComponent GetContainedComponent(LayoutAnchorable componentContainerModel);
    }
}
