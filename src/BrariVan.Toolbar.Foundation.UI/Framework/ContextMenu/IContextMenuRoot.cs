namespace BrariVan.Toolbar.Foundation.UI.Framework.ContextMenu
{
    /// <summary>
    /// Top item of a context menu tree, the one a view model hands to its view.
    /// </summary>
    public interface IContextMenuRoot : IContextMenuItem
    {
    }
}
