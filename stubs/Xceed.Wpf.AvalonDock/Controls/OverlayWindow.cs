// Stand-in for the docking library's drop overlay (used by
// src/Xceed.Wpf.AvalonDock). The real one is a styled window; this plain one is a transparent,
// borderless window laid over the host window. For each pane the drag enters it builds the
// pane's drop targets (four side squares and a centre square, one target on each tab header and
// one after the last tab), draws them as plain squares, and draws a target's preview outline.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;
using GarlaTro.UI.WinAPI;
using Xceed.Wpf.AvalonDock.Docking.VisualHelper;

namespace Xceed.Wpf.AvalonDock.Controls
{
    internal sealed class OverlayWindow : Window, IOverlayWindow
    {
        private const double TargetSize = 32.0;

        private readonly IDropTargetModelBuilder _dropTargetModelBuilder;
        private readonly IOverlayWindowHostWindow _host;
        private readonly IFrameworkElementRectCalculator _rectCalculator;
        private readonly IWindowsApi _windowsApi;
        private readonly bool _disableDocking;
        private readonly Canvas _canvas = new Canvas();
        private readonly Dictionary<IDropArea, List<(IDropTarget Target, UIElement Visual)>> _areaTargets = new Dictionary<IDropArea, List<(IDropTarget, UIElement)>>();
        private Path _preview;

        public OverlayWindow(
            IDropTargetModelBuilder dropTargetModelBuilder,
            IOverlayWindowHostWindow host,
            IFrameworkElementRectCalculator rectCalculator,
            IWindowsApi windowsApi,
            bool disableDocking)
        {
            _dropTargetModelBuilder = dropTargetModelBuilder;
            _host = host;
            _rectCalculator = rectCalculator;
            _windowsApi = windowsApi;
            _disableDocking = disableDocking;

            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            ShowActivated = false;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            Content = _canvas;
        }

        public nint Handle => new WindowInteropHelper(this).Handle;

        public IOverlayWindowHostWindow Host => _host;

        public bool IsTopmost
        {
            get => Topmost;
            set => Topmost = value;
        }

        /// <summary>
        /// Shows the overlay owned by the given window, over the host window's client area.
        /// </summary>
        public void ShowOnTop(nint ownerHandle)
        {
            new WindowInteropHelper(this).Owner = ownerHandle;
            if (_host.RootVisual is FrameworkElement root && PresentationSource.FromVisual(root) != null)
            {
                var topLeft = root.PointToScreen(new Point());
                var bottomRight = root.PointToScreen(new Point(root.ActualWidth, root.ActualHeight));
                var fromDevice = PresentationSource.FromVisual(root).CompositionTarget.TransformFromDevice;
                var logical = new Rect(fromDevice.Transform(topLeft), fromDevice.Transform(bottomRight));
                Left = logical.Left;
                Top = logical.Top;
                Width = logical.Width;
                Height = logical.Height;
            }
            else
            {
                var rect = _windowsApi.GetWindowRect(_host.Handle);
                Left = rect.Left;
                Top = rect.Top;
                Width = rect.Right - rect.Left;
                Height = rect.Bottom - rect.Top;
            }

            Show();
        }

        public void ShowDropTargetsForArea(IDropArea area)
        {
            if (_areaTargets.ContainsKey(area))
                return;

            var container = _dropTargetModelBuilder.Build(area, _host);
            var paneRect = area.PaneControlRect;
            var targets = new List<(IDropTarget, UIElement)>();
            var size = Math.Min(TargetSize, Math.Min(paneRect.LogicalRectToRootVisual.Width, paneRect.LogicalRectToRootVisual.Height) / 4);
            var logical = paneRect.LogicalRectToRootVisual;
            var centerX = logical.Left + logical.Width / 2;
            var centerY = logical.Top + logical.Height / 2;

            if (!_disableDocking)
            {
                foreach (var model in container.Docking)
                {
                    Rect square;
                    switch (model.Type)
                    {
                        case DropTargetType.AnchorablePaneDockLeft:
                            square = new Rect(centerX - 2 * size, centerY - size / 2, size, size);
                            break;
                        case DropTargetType.AnchorablePaneDockTop:
                            square = new Rect(centerX - size / 2, centerY - 2 * size, size, size);
                            break;
                        case DropTargetType.AnchorablePaneDockRight:
                            square = new Rect(centerX + size, centerY - size / 2, size, size);
                            break;
                        default:
                            square = new Rect(centerX - size / 2, centerY + size, size, size);
                            break;
                    }

                    targets.Add(CreateTarget(model, Part(paneRect, square), true));
                }
            }

            targets.Add(CreateTarget(container.Center, Part(paneRect, new Rect(centerX - size / 2, centerY - size / 2, size, size)), true));

            FrameworkElementRect? lastTab = null;
            foreach (var pair in container.BeforeExistingTabs)
            {
                if (area.AnchorablePaneControl.ItemContainerGenerator.ContainerFromItem(pair.Key) is FrameworkElement tabContainer)
                {
                    var tabRect = _rectCalculator.GetFrameworkElementPosition(tabContainer, _host.RootVisual);
                    if (tabRect != null)
                    {
                        targets.Add(CreateTarget(pair.Value, tabRect.Value, false));
                        lastTab = tabRect;
                    }
                }
            }

            if (lastTab != null)
            {
                var logicalTab = lastTab.Value.LogicalRectToRootVisual;
                var physicalTab = lastTab.Value.PhysicalRectToScreen;
                var after = new FrameworkElementRect(
                    new Rect(logicalTab.Right, logicalTab.Top, logicalTab.Width, logicalTab.Height),
                    new Rect(physicalTab.Right, physicalTab.Top, physicalTab.Width, physicalTab.Height));
                targets.Add(CreateTarget(container.AfterExistingTabs, after, false));
            }

            _areaTargets.Add(area, targets);
        }

        public void HideDropTargetsForArea(IDropArea area)
        {
            if (!_areaTargets.TryGetValue(area, out var targets))
                return;

            foreach (var (_, visual) in targets)
                _canvas.Children.Remove(visual);
            _areaTargets.Remove(area);
        }

        public void ShowDropPreview(IDropTarget target)
        {
            HideDropPreview();
            _preview = new Path
            {
                Data = target.GetPreviewPath(),
                Fill = new SolidColorBrush(Color.FromArgb(0x40, 0x1E, 0x90, 0xFF)),
                Stroke = Brushes.DodgerBlue,
                StrokeThickness = 1,
                IsHitTestVisible = false,
            };
            _canvas.Children.Insert(0, _preview);
        }

        public void HideDropPreview()
        {
            if (_preview != null)
            {
                _canvas.Children.Remove(_preview);
                _preview = null;
            }
        }

        public IEnumerable<IDropTarget> GetTargets()
        {
            return _areaTargets.Values.SelectMany(targets => targets.Select(t => t.Target)).ToList();
        }

        private (IDropTarget, UIElement) CreateTarget(IDropTargetModel model, FrameworkElementRect rect, bool visible)
        {
            var target = new AnchorablePaneDropTarget(model, rect);
            var logical = rect.LogicalRectToRootVisual;
            var visual = new Rectangle
            {
                Width = logical.Width,
                Height = logical.Height,
                Fill = visible ? Brushes.SteelBlue : Brushes.Transparent,
                Opacity = 0.8,
                IsHitTestVisible = false,
            };
            Canvas.SetLeft(visual, logical.Left);
            Canvas.SetTop(visual, logical.Top);
            _canvas.Children.Add(visual);
            return (target, visual);
        }

        /// <summary>
        /// A part of the pane given in the root visual's logical units, with the matching screen
        /// pixel rectangle.
        /// </summary>
        private static FrameworkElementRect Part(FrameworkElementRect pane, Rect logicalPart)
        {
            var logical = pane.LogicalRectToRootVisual;
            var physical = pane.PhysicalRectToScreen;
            var scaleX = logical.Width > 0 ? physical.Width / logical.Width : 1.0;
            var scaleY = logical.Height > 0 ? physical.Height / logical.Height : 1.0;
            return new FrameworkElementRect(
                logicalPart,
                new Rect(
                    physical.Left + (logicalPart.Left - logical.Left) * scaleX,
                    physical.Top + (logicalPart.Top - logical.Top) * scaleY,
                    logicalPart.Width * scaleX,
                    logicalPart.Height * scaleY));
        }
    }
}
