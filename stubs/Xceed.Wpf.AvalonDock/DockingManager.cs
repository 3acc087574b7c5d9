// Stand-in for the docking library's DockingManager (used by
// src/Xceed.Wpf.AvalonDock). The real one is a WPF control; this plain one keeps the layout root,
// the windows registered as drop areas (each with its overlay host), builds the pane controls for
// the layout, and finds the registered window under the mouse while a window is dragged.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows;
using BrariVan.Common;
using GarlaTro.UI.Contracts.Windows;
using GarlaTro.UI.WinAPI;
using GarlaTro.UI.Windows;
using Xceed.Wpf.AvalonDock.Controls;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock
{
    internal sealed class DockingManager : IDockingManager
    {
        private readonly IFactory<IWindow, IOverlayWindowHostWindow> _hostWindowFactory;
        private readonly bool _enableGestures;
        private readonly LayoutRoot _layout;
        private readonly List<Registration> _registrations = new List<Registration>();
        private readonly WeakDictionary<LayoutAnchorable, LayoutAnchorableViewCacheItem> _layoutItems = new WeakDictionary<LayoutAnchorable, LayoutAnchorableViewCacheItem>();

        public DockingManager(IFactory<IWindow, IOverlayWindowHostWindow> hostWindowFactory, bool enableGestures)
        {
            Guard.ArgumentIsNotNull(hostWindowFactory, nameof(hostWindowFactory));
            _hostWindowFactory = hostWindowFactory;
            _enableGestures = enableGestures;
            _layout = new LayoutRoot(this);
        }

        public ILayoutRoot Layout => _layout;

        public LayoutAnchorableViewCacheItem GetLayoutItemFromModel(LayoutAnchorable content)
        {
            if (!_layoutItems.GetValue(content, out var item))
            {
                item = new LayoutAnchorableViewCacheItem(content);
                _layoutItems.SetValue(content, item);
            }

            return item;
        }

        /// <summary>
        /// The area's root joins the layout, and the window becomes a place to drop on; disposing
        /// the result undoes both and destroys the window's overlay.
        /// </summary>
        public IDisposable RegisterDropTargetArea(ILayoutElement model, IWindow windowElement)
        {
            var registration = new Registration(model, windowElement, _hostWindowFactory.Create(windowElement));
            _registrations.Add(registration);
            if (model is LayoutAnchorableFloatingWindow floatingWindow && !_layout.DetachedWindows.Contains(floatingWindow))
                _layout.DetachedWindows.Add(floatingWindow);

            return Disposable.Create(() =>
            {
                _registrations.Remove(registration);
                registration.Host.DestroyOverlayWindow();
                if (model is LayoutAnchorableFloatingWindow window)
                    _layout.DetachedWindows.Remove(window);
            });
        }

        public IWindow GetWindowForElement(ILayoutElement layoutElement)
        {
            for (ILayoutElement current = layoutElement; current != null; current = current.Parent)
            {
                var registration = _registrations.FirstOrDefault(r => r.Model == current);
                if (registration != null)
                    return registration.Window;
            }

            return null;
        }

        public UIElement CreateUiElementForModel(ILayoutElement model, IStyleDictionary styleSource)
        {
            switch (model)
            {
                case LayoutAnchorableFloatingWindow floatingWindow:
                    return floatingWindow.RootPanel == null ? null : CreateUiElementForModel(floatingWindow.RootPanel, styleSource);
                case LayoutAnchorablePaneGroup group:
                    return new LayoutAnchorablePaneGroupControl(group, styleSource)
                    {
                        GridSplitterWidth = styleSource.GridSplitterWidth,
                        GridSplitterHeight = styleSource.GridSplitterHeight,
                    };
                case LayoutAnchorablePane pane:
                    var paneControl = new LayoutAnchorablePaneControl(pane, _enableGestures);
                    if (styleSource.AnchorablePaneControlStyle != null)
                        paneControl.Style = styleSource.AnchorablePaneControlStyle;
                    return paneControl;
                default:
                    throw new NotSupportedException($"No control for layout element {model?.GetType()}");
            }
        }

        /// <summary>
        /// The topmost visible registered window, other than the dragged one, whose screen
        /// rectangle holds the point. Returns false when there is none.
        /// </summary>
        public bool TryGetOverlayWindowUnderMouse(Point screenDeviceMousePosition, IWindowInteropPart draggingEntityWindow, IOverlayWindow currentOverlayWindow, out IOverlayWindowHostWindow hostUnderMouse)
        {
            var api = WinApi.Default;
            var candidates = _registrations
                .Where(r => r.Host.Handle != IntPtr.Zero && r.Host.Handle != draggingEntityWindow.Handle)
                .Where(r => api.IsWindowVisible(r.Host.Handle) && !api.IsWindowMinimized(r.Host.Handle))
                .Where(r =>
                {
                    var rect = api.GetWindowRect(r.Host.Handle);
                    return screenDeviceMousePosition.X >= rect.Left && screenDeviceMousePosition.X < rect.Right
                        && screenDeviceMousePosition.Y >= rect.Top && screenDeviceMousePosition.Y < rect.Bottom;
                })
                .ToList();

            if (candidates.Count == 0)
            {
                hostUnderMouse = null;
                return false;
            }

            var zOrder = api.GetZOrder(candidates.Select(c => c.Host.Handle).ToArray());
            hostUnderMouse = candidates[Array.IndexOf(zOrder, zOrder.Min())].Host;
            return true;
        }

        private sealed class Registration
        {
            public Registration(ILayoutElement model, IWindow window, IOverlayWindowHostWindow host)
            {
                Model = model;
                Window = window;
                Host = host;
            }

            public ILayoutElement Model { get; }

            public IWindow Window { get; }

            public IOverlayWindowHostWindow Host { get; }
        }
    }
}
