/*
 * Tells a change to direct children apart from a change deeper in the tree.
 */
namespace Xceed.Wpf.AvalonDock.Layout
{
    internal enum ChildrenTreeChange
    {
        DirectChildrenChanged,
        TreeChanged
    }
}
