/*
 * Lists where a dragged pane group can dock against an anchorable pane: on one of four sides, or
 * inside it.
 */
#nullable enable
namespace Xceed.Wpf.AvalonDock.Controls
{
    public enum DropTargetType
    {
        AnchorablePaneDockLeft,
        AnchorablePaneDockTop,
        AnchorablePaneDockRight,
        AnchorablePaneDockBottom,
        AnchorablePaneDockInside,
    }
}
