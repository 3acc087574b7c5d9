/*
 * A container with ordered children. It finds a child's index, inserts a child at an index, and
 * raises an event when the children collection changes.
 */
using System;
using System.ComponentModel;

namespace Xceed.Wpf.AvalonDock.Layout
{
    internal interface ILayoutGroup : 
        ILayoutContainer, 
        ILayoutElement, 
        IDockingMangerLayoutElement, 
        INotifyPropertyChanged, 
        INotifyPropertyChanging
    {
        event EventHandler ChildrenCollectionChanged;

        int IndexOfChild(ILayoutElement element);

        void InsertChildAt(int index, ILayoutElement element);
    }
}
