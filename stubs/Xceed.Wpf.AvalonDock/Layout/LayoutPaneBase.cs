// Stand-in for the docking library's pane sizes (used by
// src/Xceed.Wpf.AvalonDock): the docked lengths (pixel, star or auto), minimums, floating and
// actual sizes and the pane's id, shared by the tab pane and the pane group.
using System.Windows;
using BrariVan.Shell.Contracts.Modularity;

namespace Xceed.Wpf.AvalonDock.Layout
{
    /// <summary>
    /// Holds a pane's docking sizes, starting at one star for both lengths and 25 for both
    /// minimums. Set raises change events for these sizes, while the actual sizes are set through
    /// the interface with no event.
    /// </summary>
    internal abstract class LayoutPaneBase<T> : LayoutGroup<T>, ILayoutPane where T : class, ILayoutElement
    {
        private GridLength _dockWidth = new GridLength(1.0, GridUnitType.Star);
        private GridLength _dockHeight = new GridLength(1.0, GridUnitType.Star);
        private double _dockMinWidth = 25.0;
        private double _dockMinHeight = 25.0;
        private double _floatingWidth;
        private double _floatingHeight;
        private double _actualWidth;
        private double _actualHeight;
        private UiKey _dockableId;

        public UiKey DockableId
        {
            get => _dockableId;
            set => Set(ref _dockableId, value, nameof(DockableId));
        }

        public GridLength DockWidth
        {
            get => _dockWidth;
            set => Set(ref _dockWidth, value, nameof(DockWidth));
        }

        public GridLength DockHeight
        {
            get => _dockHeight;
            set => Set(ref _dockHeight, value, nameof(DockHeight));
        }

        public double DockMinWidth
        {
            get => _dockMinWidth;
            set => Set(ref _dockMinWidth, value, nameof(DockMinWidth));
        }

        public double DockMinHeight
        {
            get => _dockMinHeight;
            set => Set(ref _dockMinHeight, value, nameof(DockMinHeight));
        }

        public double FloatingWidth
        {
            get => _floatingWidth;
            set => Set(ref _floatingWidth, value, nameof(FloatingWidth));
        }

        public double FloatingHeight
        {
            get => _floatingHeight;
            set => Set(ref _floatingHeight, value, nameof(FloatingHeight));
        }

        double ILayoutPositionableElementWithActualSize.ActualWidth
        {
            get => _actualWidth;
            set => _actualWidth = value;
        }

        double ILayoutPositionableElementWithActualSize.ActualHeight
        {
            get => _actualHeight;
            set => _actualHeight = value;
        }

        public abstract void Accept(ILayoutPaneVisitor visitor);
    }
}
