/*
 * Window decoration styles, plus a dockable view that closes through an event or a command and
 * carries its window descriptor.
 */
using System;
using System.Windows.Input;

namespace BrariVan.Shell.Contracts
{
    public enum WindowDecoration
    {
        Default,
        Abfx2Style,
        DetachedPortlet,
        InfoStyle
    }
    public interface IWindowView : IDockableView
    {
        event EventHandler Close;
        ICommand CloseCommand { get; }
        WindowDescriptor WindowDescriptor { get; }
    }
}
