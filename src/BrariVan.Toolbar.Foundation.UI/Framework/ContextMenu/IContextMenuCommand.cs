/*
 * Context menu entry that runs a command. Because it raises property changes, a bound title,
 * tooltip, enabled state and icon can refresh.
 */
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;

namespace BrariVan.Toolbar.Foundation.UI.Framework.ContextMenu
{
    public interface IContextMenuCommand : IContextMenuItem, INotifyPropertyChanged
    {
        string Title { get; }
        string ToolTip { get; }
        bool Enabled { get; }
        ICommand Command { get; }
        DrawingImage Icon { get; }
    }
}
