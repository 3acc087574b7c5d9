/*
 * Visits pane trees. Entering a group returns a bool, leaving a group is signalled separately, and
 * leaf anchorable panes are visited directly.
 */
#nullable enable
namespace Xceed.Wpf.AvalonDock.Layout
{
    internal interface ILayoutPaneVisitor
    {
        bool VisitEnter(LayoutAnchorablePaneGroup layoutAnchorablePaneGroup);
        void VisitLeave(LayoutAnchorablePaneGroup layoutAnchorablePaneGroup);
        void Visit(LayoutAnchorablePane layoutAnchorablePane);
    }
}
