/*
 * Holds the three views of one anchorable pane that drop targets need: the control, its layout
 * model, and the control's on-screen rectangle. All three are fixed at construction and exposed
 * read-only.
 */
using Xceed.Wpf.AvalonDock.Docking.VisualHelper;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock.Controls
{

    internal sealed class DropArea : IDropArea
    {
        private readonly LayoutAnchorablePaneControl _anchorablePaneControl;
        private readonly LayoutAnchorablePane _element;
        private readonly FrameworkElementRect _paneControlRect;

        internal DropArea(
            LayoutAnchorablePaneControl anchorablePaneControl,
            LayoutAnchorablePane areaElement,
            FrameworkElementRect paneControlRect)
        {
            _anchorablePaneControl = anchorablePaneControl;
            _element = areaElement;
            _paneControlRect = paneControlRect;
        }

        /// <summary>
        /// Used by drop targets to compute preview geometry over the pane.
        /// </summary>
        public FrameworkElementRect PaneControlRect => _paneControlRect;

        public LayoutAnchorablePane AnchorablePane => _element;

        public LayoutAnchorablePaneControl AnchorablePaneControl => _anchorablePaneControl;
    }
}
