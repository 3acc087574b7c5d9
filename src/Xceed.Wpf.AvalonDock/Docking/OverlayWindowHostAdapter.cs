/*
 * Wraps a host window for docking overlays. It passes through the window's handle, owner, root
 * visual and title, and it lists the host's anchorable pane controls as drop areas. It also shows,
 * hides and destroys a single overlay window that is created lazily for this host. Drop areas are
 * measured on the first request and cached until HideOverlayWindow clears them, so they reflect
 * the layout as it stood at that first call. Before showing the overlay over the owner, it copies
 * the target window's topmost state onto it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Controls;
using GarlaTro.UI.Contracts.Windows;
using GarlaTro.UI.WinAPI;
using GarlaTro.UI.Windows;
using Xceed.Wpf.AvalonDock.Controls;
using Xceed.Wpf.AvalonDock.Docking.VisualHelper;

namespace Xceed.Wpf.AvalonDock.Docking
{
    internal sealed class OverlayWindowHostAdapter : IOverlayWindowHostWindow, IWindowInteropPart
    {
        private static readonly ILog Logger = LogManager.GetLogger<OverlayWindowHostAdapter>();

        private readonly IWindow _overlayHostWindow;
        private readonly IVisualUtilities _visualUtilities;
        private readonly IWindowsApi _windowsApi;
        private readonly IFactory<IOverlayWindowHostWindow, IOverlayWindow> _overlayWindowFactory;
        private readonly IFrameworkElementRectCalculator _rectCalculator;

        /// <summary>
        /// Null until GetDropAreas fills it, and set back to null by HideOverlayWindow.
        /// </summary>
        private List<IDropArea> _dropAreas;
        /// <summary>
        /// Created on first show and reused by later shows until DestroyOverlayWindow closes it and
        /// clears it.
        /// </summary>
        private IOverlayWindow _overlayWindow;

        public OverlayWindowHostAdapter(
            IWindow overlayHostWindow,
            IVisualUtilities visualUtilities,
            IWindowsApi windowsApi,
            IFactory<IOverlayWindowHostWindow, IOverlayWindow> overlayWindowFactory,
            IFrameworkElementRectCalculator rectCalculator)
        {
            Guard.ArgumentIsNotNull(overlayHostWindow, nameof(overlayHostWindow));
            Guard.ArgumentIsNotNull(visualUtilities, nameof(visualUtilities));
            Guard.ArgumentIsNotNull(windowsApi, nameof(windowsApi));
            Guard.ArgumentIsNotNull(overlayWindowFactory, nameof(overlayWindowFactory));

            _overlayHostWindow = overlayHostWindow;
            _visualUtilities = visualUtilities;
            _windowsApi = windowsApi;
            _overlayWindowFactory = overlayWindowFactory;
            _rectCalculator = rectCalculator;
        }

        #region Implementation of IWindowInteropPart

        public IntPtr Handle => _overlayHostWindow.Handle;

        public IntPtr OwnerHandle
        {
            get { return _overlayHostWindow.OwnerHandle; }
            set { _overlayHostWindow.OwnerHandle = value; }
        }

        #endregion

        #region Implementation of IOverlayWindowHostWindow

        public Visual RootVisual => _overlayHostWindow.RootVisual;

        public string Title => _overlayHostWindow.Title;

        public IEnumerable<IDropArea> GetDropAreas()
        {
            if (_dropAreas != null)
            {
                return _dropAreas;
            }

            _dropAreas = new List<IDropArea>();

            // Every anchorable pane control in the host's visual tree is a candidate. Panes whose
            // position can't be measured are skipped, so the list may be shorter than the pane
            // count.
            foreach (var paneControl in _visualUtilities.FindVisualChildren<LayoutAnchorablePaneControl>(_overlayHostWindow.RootVisual))
            {
                var framesOnHost = _rectCalculator.GetFrameworkElementPosition(paneControl, _overlayHostWindow.RootVisual);
                if (framesOnHost == null)
                {
                    continue;
                }

                var dropArea = new DropArea(paneControl, paneControl.Pane, framesOnHost.Value);

                _dropAreas.Add(dropArea);
            }

            return _dropAreas;
        }

        public IOverlayWindow ShowOverlayWindow(IntPtr ownerHandle, IntPtr targetHandle)
        {
            var overlayWindow = CreateOverlayWindow();

            // Reads the target's extended style bits and truncates them to int before testing
            // WS_TOPMOST. An overlay over a topmost window must itself be topmost to show above
            // it.
            var windowStyles = (WindowStyles)(int)_windowsApi.GetWindowLongPtr(targetHandle, WindowLongParamIndex.ExStyle);
            overlayWindow.IsTopmost = (windowStyles & WindowStyles.WS_TOPMOST) == WindowStyles.WS_TOPMOST;

            overlayWindow.ShowOnTop(ownerHandle);
            return overlayWindow;
        }

        public void HideOverlayWindow()
        {
            // Clearing the cache makes the next GetDropAreas measure again, because panes can move
            // between showings.
            _dropAreas = null;
            _overlayWindow.Hide();
            _windowsApi.InvalidateArea(_overlayHostWindow.Handle);
        }

        public void DestroyOverlayWindow()
        {
            if (_overlayWindow != null)
            {
                _overlayWindow.Close();
                _overlayWindow = null;
            }
        }

        private IOverlayWindow CreateOverlayWindow() => _overlayWindow ?? (_overlayWindow = _overlayWindowFactory.Create(this));

        #endregion
    }
}
