/*
 * Starts dragging a floating window for either a single anchorable content or a whole anchorable
 * pane.
 */
#nullable enable
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock.Docking
{
    internal interface IDropOutManager
    {
        void StartDraggingFloatingWindowForContent(LayoutAnchorable contentModel);
        void StartDraggingFloatingWindowForPane(LayoutAnchorablePane paneModel);
    }
}
