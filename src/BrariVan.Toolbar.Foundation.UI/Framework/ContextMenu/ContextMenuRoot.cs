/*
 * The top of a context menu tree, always identified by RootId and attaching whatever children it
 * receives.
 */
namespace BrariVan.Toolbar.Foundation.UI.Framework.ContextMenu
{
    public class ContextMenuRoot : ContextMenuItem, IContextMenuRoot
    {
        public const string RootId = "_root";

        public ContextMenuRoot(params IContextMenuItem[] children) : base(RootId, children: children)
        {
        }
    }
}
