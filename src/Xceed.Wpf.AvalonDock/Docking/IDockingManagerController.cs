/*
 * Coordinates the docking manager across windows. It registers a window's docking area manager as
 * a drop target area and returns a disposable, completes component drops into a window, attaches
 * drags by window handle, and collects garbage.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GarlaTro.UI.Windows;

namespace Xceed.Wpf.AvalonDock.Docking
{
    internal interface IDockingManagerController
    {
        IDockingManager DockingManager { get; }

        IDisposable RegisterDropTargetArea(
           IWindow windowElement,
           IDockingAreaManager dockingAreaManager);

        /// <summary>
        /// Completes a drop into a window identified by native handle. It is the window-level
        /// counterpart of IDockingAreaManager.AcceptDroppedComponent.
        /// </summary>
        Task CompleteComponentDropToWindow(
            nint windowHandle,
            IEnumerable<UiComponentDockingLayoutElement> componentsToDrop);

        void AttachDrag(nint windowHandle);

        void CollectGarbage();
    }
}
