/*
 * A control that exposes the layout element it presents.
 */
namespace Xceed.Wpf.AvalonDock.Layout
{
    internal interface ILayoutControl
    {
        ILayoutElement Model { get; }
    }
}
