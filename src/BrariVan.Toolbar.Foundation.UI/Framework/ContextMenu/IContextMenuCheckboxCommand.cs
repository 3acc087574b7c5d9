/*
 * Context menu item whose checked state can be both read and set.
 */
namespace BrariVan.Toolbar.Foundation.UI.Framework.ContextMenu
{
    public interface IContextMenuCheckboxCommand
    {
        bool Checked { get; set; }
    }
}
