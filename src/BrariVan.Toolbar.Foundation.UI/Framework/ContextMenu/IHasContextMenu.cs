/*
 * Implemented by objects that expose a root context menu.
 */
namespace BrariVan.Toolbar.Foundation.UI.Framework.ContextMenu
{
    public interface IHasContextMenu
    {
        IContextMenuRoot ContextMenu { get; }
    }
}
