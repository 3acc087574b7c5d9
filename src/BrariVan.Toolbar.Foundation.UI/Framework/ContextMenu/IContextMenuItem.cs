/*
 * Base node of a context menu: a string id, an automation id, a settable visibility, and parent
 * and child links into the menu tree.
 */
using System.ComponentModel;

namespace BrariVan.Toolbar.Foundation.UI.Framework.ContextMenu
{
    public interface IContextMenuItem : INotifyPropertyChanged, IDoubleLinkedTree<IContextMenuItem>
    {
        string Id { get; }
        string AutomationId { get; }
        bool Visible { get; set; }
    }
}
