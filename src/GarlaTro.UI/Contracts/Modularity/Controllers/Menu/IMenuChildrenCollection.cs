/*
 * Builds a menu element's children from descriptors: each Insert overload returns the typed
 * element made from one descriptor, InsertItems returns the elements made from many, and Remove
 * deletes a child by key and reports whether it did.
 */
using BrariVan.Shell.Contracts.Modularity;

using System.Collections.Generic;

namespace GarlaTro.UI.Contracts.Modularity.Controllers.Menu
{
    public interface IMenuChildrenCollection : IEnumerable<IMenuElement>
    {
        int Count { get; }

        IMenuElement[] InsertItems(IEnumerable<MenuElementDescriptor> children);

        ISeparatorMenuElement Insert(SeparatorMenuElementDescriptor child);

        ISubMenuElement Insert(SubMenuElementDescriptor child);

        ICommandMenuElement Insert(CommandMenuElementDescriptor child);

        bool Remove(UiKey key);
    }
}
