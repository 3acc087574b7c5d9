/*
 * Tracks which anchorable content is selected, both as an object and by index.
 */
namespace Xceed.Wpf.AvalonDock.Layout
{
    internal interface ILayoutContentSelector
    {
        LayoutAnchorable SelectedContent { get; }

        int SelectedContentIndex { get; set; }

        int IndexOf(LayoutAnchorable content);
    }
}
