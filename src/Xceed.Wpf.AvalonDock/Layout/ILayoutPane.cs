/*
 * A pane container keyed by a UiKey, with sizes for both docked and floating states. It reorders
 * or removes children by index and accepts a visitor that walks the pane structure.
 */
using System.ComponentModel;
using BrariVan.Shell.Contracts.Modularity;

namespace Xceed.Wpf.AvalonDock.Layout
{
    internal interface ILayoutPane : 
        ILayoutContainer, 
        ILayoutElement, 
        IDockingMangerLayoutElement, 
        INotifyPropertyChanged, 
        INotifyPropertyChanging,
        ILayoutPositionableElementWithActualSize,
        ILayoutElementForFloatingWindow
    {
        UiKey DockableId { get; set; }

        void MoveChild(int oldIndex, int newIndex);

        void RemoveChildAt(int childIndex);
        void Accept(ILayoutPaneVisitor visitor);
    }
}
