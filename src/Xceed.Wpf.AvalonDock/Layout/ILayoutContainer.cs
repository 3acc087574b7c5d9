/*
 * A layout element holding child elements. It enumerates them, reports their count and removes a
 * given child.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Xceed.Wpf.AvalonDock.Layout
{
    internal interface ILayoutContainer : 
        ILayoutElement, 
        IDockingMangerLayoutElement, 
        INotifyPropertyChanged, 
        INotifyPropertyChanging
        
    {
        IEnumerable<ILayoutElement> Children { get; }

        int ChildrenCount { get; }

        void RemoveChild(ILayoutElement element);
    }
}
