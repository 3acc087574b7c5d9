/*
 * A cog menu item: text, bold, visible, checkable and checked flags, and an asynchronous command
 * whose parameter is a ModifierKeys value; visibility is the only settable member.
 */
using System.ComponentModel;
using System.Windows.Input;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Framework.ContextMenu;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.Settings
{
    public interface ICogMenuItemViewModel : IMenuItemViewModel, INotifyPropertyChanged
    {
        IAsyncCommand<ModifierKeys> Command { get; }
        string Text { get; }
        bool Bold { get; }
        bool IsVisible { get; set; }
        bool IsChecked { get; }
        bool IsCheckable { get; }
    }
}
