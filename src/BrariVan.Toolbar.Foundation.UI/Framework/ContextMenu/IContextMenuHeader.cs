/*
 * Context menu header that exposes a command for opening help.
 */
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Framework.ContextMenu
{
    public interface IContextMenuHeader
    {
        ICommand HelpCommand { get; }
    }
}
