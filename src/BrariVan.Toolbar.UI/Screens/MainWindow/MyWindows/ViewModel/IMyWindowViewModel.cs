/*
 * One entry in My Windows: UiKey id, title, pinned and selected flags, a drawing icon,
 * context-menu pin and unpin commands and a launch command, with change notification.
 */
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Foundation.UI.Framework;
using BrariVan.Toolbar.Foundation.UI.Framework.ContextMenu;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.MyWindows.ViewModel
{
    public interface IMyWindowViewModel : INotifyPropertyChanged, IVisibleItem, IHasContextMenu
    {
        UiKey Id { get; }
        string Title { get; set; }
        bool IsPinned { get; set; }
        bool IsSelected { get; set; }
        DrawingImage Icon { get; }
        IContextMenuCommand PinCommand { get; }
        IContextMenuCommand UnpinCommand { get; }
        ICommand LaunchCommand { get; }
    }
}
