/*
 * Describes a region that can receive dropped panes. It pairs the pane's layout model with its
 * control and the control's rectangle.
 */
using Xceed.Wpf.AvalonDock.Docking.VisualHelper;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock.Controls
{
    internal interface IDropArea
    {
        FrameworkElementRect PaneControlRect { get; }

        LayoutAnchorablePane AnchorablePane { get; }

        LayoutAnchorablePaneControl AnchorablePaneControl { get; }
    }
}
