/*
 * Base layout node. It links to its parent container and to the layout root, and raises change
 * notifications.
 */
using System.ComponentModel;

namespace Xceed.Wpf.AvalonDock.Layout
{
    internal interface ILayoutElement : 
        IDockingMangerLayoutElement, 
        INotifyPropertyChanged, 
        INotifyPropertyChanging
    {
        ILayoutContainer Parent { get; }

        ILayoutRoot Root { get; }
    }
}
