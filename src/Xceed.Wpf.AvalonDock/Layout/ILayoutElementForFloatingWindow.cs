/*
 * A layout element that keeps the height and width to use when it floats.
 */
using System.ComponentModel;

namespace Xceed.Wpf.AvalonDock.Layout
{
    internal interface ILayoutElementForFloatingWindow : 
        ILayoutElement, 
        IDockingMangerLayoutElement, 
        INotifyPropertyChanged, 
        INotifyPropertyChanging
    {
        double FloatingHeight { get; set; }

        double FloatingWidth { get; set; }
    }
}
