/*
 * Adds separate edit and delete commands to a context menu entry.
 */
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Framework.ContextMenu
{
    public interface IContextMenuEditableCommand
    {
        ICommand EditCommand { get; }
        ICommand DeleteCommand { get; }
    }
}
