using System;
using GarlaTro.Magneto.UI.Menu.Models;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.Magneto.UI.Menu.MenuViewPart
{
    /// <summary>
    /// An immutable node of a component's menu tree: its model and its children, kept sorted by
    /// order. Each change returns a new node in place of this one.
    /// </summary>
    internal interface IMenuViewPart : IComparable<IMenuViewPart>
    {
        UiKey Key { get; }

        IUiComponent OwningComponent { get; }

        IBaseMenuItemModel ComponentModel { get; }

        IMenuViewPart[] Items { get; }

        long Order { get; }

        IMenuViewPart InsertItem(IMenuViewPart child);

        bool RemoveItem(UiKey childKey, out IMenuViewPart newParent, out int removeIndex);

        IMenuViewPart ReplaceItem(IMenuViewPart previous, IMenuViewPart next);

        IMenuViewPart SetComponentModel(IBaseMenuItemModel model);
    }
}
