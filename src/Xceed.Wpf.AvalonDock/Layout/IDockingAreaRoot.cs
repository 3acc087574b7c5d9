/*
 * Public face of a docking area's root layout model. It raises property changing and changed
 * notifications and builds its UI element from a style dictionary.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.AvalonDock.Controls;

namespace Xceed.Wpf.AvalonDock.Layout
{
    public interface IDockingAreaRoot : 
        IDockingMangerLayoutElement, 
        INotifyPropertyChanged, 
        INotifyPropertyChanging
   {
        UIElement CreateUiElementForModel(IStyleDictionary magnetoTabContainerControl);
    }
}
