/*
 * Combines a docking area's controller role with window message observation and disposal. It adds
 * operations for the window's layout: attaching a drag, accepting components dropped in from
 * elsewhere, reacting when a window element's content is activated, and dropping onto a chosen
 * target model.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using Xceed.Wpf.AvalonDock.Controls;
using Xceed.Wpf.AvalonDock.Docking.Contracts;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock.Docking
{
    internal interface IDockingAreaManager : 
        IDockingAreaController,
        IDockingWindowMessageObserver,
        IDisposable
    {
        ILayoutElement WindowElementLayoutModel { get; }

        void AttachDrag();

        Task AcceptDroppedComponent(IEnumerable<UiComponentDockingLayoutElement> componentsToDrop);

        void OnWindowElementActivated(ILayoutAnchorable activeContent);

        void DropTo(IDropTargetModel target);
    }
}
