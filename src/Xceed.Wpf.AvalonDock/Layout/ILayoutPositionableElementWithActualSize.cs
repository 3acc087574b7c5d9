/*
 * A layout element sized inside a dock. It has a desired height and width as GridLength, which can
 * be star, auto or pixel, plus minimum sizes and the actual measured height and width.
 */
using System.ComponentModel;
using System.Windows;

namespace Xceed.Wpf.AvalonDock.Layout
{
    internal interface ILayoutPositionableElementWithActualSize : 
        ILayoutElementForFloatingWindow,
        ILayoutElement, 
        IDockingMangerLayoutElement, 
        INotifyPropertyChanged, 
        INotifyPropertyChanging
    {
        GridLength DockHeight { get; set; }

        double DockMinHeight { get; set; }

        double DockMinWidth { get; set; }

        GridLength DockWidth { get; set; }

        double ActualHeight { get; set; }

        double ActualWidth { get; set; }
    }
}
