/*
 * Layout model for one content item. It holds the content and its id plus active, selected and
 * edit-allowed flags. It raises events on closing, which handlers can cancel, on closed, and when
 * activity or selection changes.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace Xceed.Wpf.AvalonDock.Layout
{
    internal interface ILayoutAnchorable : 
        ILayoutElement, 
        IDockingMangerLayoutElement, 
        INotifyPropertyChanged, 
        INotifyPropertyChanging
    {
        event EventHandler Closed;

        event EventHandler<CancelEventArgs> Closing;

        event EventHandler IsActiveChanged;

        event EventHandler IsSelectedChanged;

        object Content { get; set; }

        string ContentId { get; set; }

        bool IsActive { get; set; }

        bool IsSelected { get; set; }

        bool IsEditAllowed { get; set; }
    }
}
