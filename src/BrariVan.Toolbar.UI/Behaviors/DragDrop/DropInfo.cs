/*
 * Carries a drop to a drop command: the dragged item, which must not be null, and the item under
 * the pointer, which may be null.
 */
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.UI.Behaviors.DragDrop
{
    public class DropInfo
    {
        public DropInfo(object dragSourceItem, object dropTargetItem)
        {
            Argument.RequireNotNull(dragSourceItem, nameof(dragSourceItem));

            DragSourceItem = dragSourceItem;
            DropTargetItem = dropTargetItem;
        }

        public object DragSourceItem { get; private set; }
        public object DropTargetItem { get; private set; }
    }
}
