/*
 * Tree node linked both ways. Parent can be set directly, but children are read-only and change
 * only through AddChild and ClearChildren.
 */
using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.UI.Framework.ContextMenu
{
    public interface IDoubleLinkedTree<T> where T : class
    {
        T Parent { get; set; }
        IEnumerable<T> Children { get; }
        void ClearChildren();
        void AddChild(T child);
    }
}
