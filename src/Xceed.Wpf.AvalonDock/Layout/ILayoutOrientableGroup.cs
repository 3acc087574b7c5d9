/*
 * A layout group whose children are arranged horizontally or vertically.
 */
using System.Windows.Controls;

namespace Xceed.Wpf.AvalonDock.Layout
{
    internal interface ILayoutOrientableGroup : 
        ILayoutGroup
    {
        Orientation Orientation { get; set; }
    }
}
