namespace BrariVan.Toolbar.Foundation.UI.Framework.ContextMenu
{
    /// <summary>
    /// A dividing line between context menu entries; it has no command of its own.
    /// </summary>
    public class ContextMenuSeparator : ContextMenuItem
    {
        public ContextMenuSeparator(string id = null, bool visible = true) : base(id, visible)
        {
        }
    }
}
