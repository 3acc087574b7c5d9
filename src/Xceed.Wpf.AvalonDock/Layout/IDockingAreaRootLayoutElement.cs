/*
 * Internal view of a docking area root that is also a layout element and exposes its root pane
 * group.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.AvalonDock.Layout
{
    internal interface IDockingAreaRootLayoutElement : 
        IDockingAreaRoot, 
        IDockingMangerLayoutElement, 
        INotifyPropertyChanged, 
        INotifyPropertyChanging,
        ILayoutElement
    {
        LayoutAnchorablePaneGroup RootPanel { get; }
    }
}
