/*
 * Context menu item with a selection state that can be read and set.
 */
namespace BrariVan.Toolbar.Foundation.UI.Framework.ContextMenu
{
    public interface IContextMenuRadioCommand
    {
        bool Selected { get; set; }
    }
}
