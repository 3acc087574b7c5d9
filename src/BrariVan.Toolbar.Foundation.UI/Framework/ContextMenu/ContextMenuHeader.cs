/*
 * A non-command context menu entry holding a fixed title and an optional help command, which is
 * null when not supplied.
 */
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Framework.ContextMenu
{
    public class ContextMenuHeader : ContextMenuItem, IContextMenuHeader
    {
        public ContextMenuHeader(string id, string title, ICommand helpCommand = null) : base(id)
        {
            Title = title;
            HelpCommand = helpCommand;
        }

        public string Title { get; }
        public ICommand HelpCommand { get; }
    }
}
