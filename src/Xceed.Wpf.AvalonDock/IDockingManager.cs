/*
 * Exposes the core docking manager. It gives the layout root, maps anchorable content to its
 * cached view item, registers elements as drop target areas, and finds an element's window. It
 * also builds UI elements for models from a style source and finds the overlay host under the
 * mouse.
 */
#nullable enable
using System;
using GarlaTro.UI.Contracts.Windows;
using GarlaTro.UI.Windows;
using Xceed.Wpf.AvalonDock.Controls;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock
{
    internal interface IDockingManager
    {
        ILayoutRoot Layout { get; }
        LayoutAnchorableViewCacheItem GetLayoutItemFromModel(LayoutAnchorable content);
        IDisposable RegisterDropTargetArea(ILayoutElement model, IWindow windowElement);
        IWindow GetWindowForElement(ILayoutElement layoutElement);
        System.Windows.UIElement CreateUiElementForModel(ILayoutElement model, IStyleDictionary styleSource);
        /// <summary>
        /// Takes the mouse position in device pixels, together with the dragging window and the
        /// current overlay. The bool result tells whether hostUnderMouse names a host that was
        /// found.
        /// </summary>
        bool TryGetOverlayWindowUnderMouse(
            System.Windows.Point screenDeviceMousePosition,
            IWindowInteropPart draggingEntityWindow, 
            IOverlayWindow currentOverlayWindow, 
            out IOverlayWindowHostWindow hostUnderMouse);
    }
}
