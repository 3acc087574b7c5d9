/*
 * Top of the layout tree. It raises events as elements are added or removed, tracks the active
 * content and detached floating windows, links back to its docking manager, and can collect
 * garbage.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Xceed.Wpf.AvalonDock.Layout
{
    internal interface ILayoutRoot : 
        ILayoutContainer, 
        ILayoutElement, 
        IDockingMangerLayoutElement, 
        INotifyPropertyChanged, 
        INotifyPropertyChanging
    {
        event EventHandler<EventArgs> ElementAdded;

        event EventHandler<EventArgs> ElementRemoved;

        ILayoutAnchorable ActiveContent { get; set; }

        ObservableCollection<LayoutAnchorableFloatingWindow> DetachedWindows { get; }

        IDockingManager Manager { get; }

        void CollectGarbage();
    }
}
