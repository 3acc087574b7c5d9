using System;
using System.Linq;
using GarlaTro.Magneto.UI.Menu.Models;
using GarlaTro.UI.Contracts.Modularity.Controllers.Menu;
using GarlaTro.UI.Modularity.ViewParts;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.Magneto.UI.Menu.MenuViewPart
{
    /// <summary>
    /// Represents class of ViewPart for element of menu 
    /// </summary>
    internal sealed class MenuViewPart : IMenuViewPart, IComparable<MenuViewPart>, IComparable<IMenuViewPart>, IComparable
    {
        /// <summary>
        /// Represents model of element menu
        /// </summary>
        private readonly IBaseMenuItemModel _model;

        /// <summary>
        /// Represents ViewPart of child elements of menu
        /// </summary>
        private readonly IMenuViewPart[] _items;

        /// <summary>
        /// Represents order number of element menu
        /// </summary>
        private readonly long _order;

        /// <summary>
        /// Represents key of menu elements
        /// </summary>
        private readonly UiKey _key;

        /// <summary>
        /// Represents component -> owner of menu element
        /// </summary>
        private readonly IUiComponent _owningComponent;

        /// <summary>
        /// Represents class of view part model of main menu element
        /// </summary>
        public MenuViewPart(IViewPart target, IBaseMenuItemModel model, IMenuViewPart[] items)
        {
            _model = model;
            _items = items;
            _order = target.Order;
            _key = target.Key;
            _owningComponent = target.OwningComponent;
        }

        /// <summary>
        /// Represents class of view part model of menu item
        /// </summary>
        public MenuViewPart(MenuElementDescriptor descriptor, IUiComponent owningComponent, IBaseMenuItemModel model, IMenuViewPart[] items)
        {
            _model = model;
            _items = items;
            _order = descriptor.Order;
            // An empty descriptor key is replaced by a freshly created key, so parts built from
            // descriptors always get a key.
            _key = descriptor.Key != UiKey.Empty ? descriptor.Key : UiKey.Create();
            _owningComponent = owningComponent;
        }

        /// <summary>
        /// Represents method of copy menu item
        /// </summary>
        private MenuViewPart(IMenuViewPart copy, IBaseMenuItemModel model)
        {
            // Copy keeps key, owner, order and children of the source and swaps only the model.
            _key = copy.Key;
            _model = model;
            _owningComponent = copy.OwningComponent;
            _items = copy.Items;
            _order = copy.Order;
        }

        /// <summary>
        /// Represents method of copy menu item
        /// </summary>
        private MenuViewPart(IMenuViewPart copy, IMenuViewPart[] items)
        {
            // Copy keeps key, model, owner and order and swaps only the child array.
            _key = copy.Key;
            _model = copy.ComponentModel;
            _owningComponent = copy.OwningComponent;
            _items = items;
            _order = copy.Order;
        }

        /// <summary>
        /// <inheritdoc cref="IMenuViewPart.Key"/>
        /// </summary>
        public UiKey Key
        {
            get { return _key; }
        }

        /// <summary>
        /// <inheritdoc cref="IMenuViewPart.OwningComponent"/>
        /// </summary>
        public IUiComponent OwningComponent
        {
            get { return _owningComponent; }
        }

        /// <summary>
        /// <inheritdoc cref="IMenuViewPart.ComponentModel"/>
        /// </summary>
        public IBaseMenuItemModel ComponentModel
        {
            get { return _model; }
        }

        /// <summary>
        /// <inheritdoc cref="IMenuViewPart.Items"/>
        /// </summary>
        public IMenuViewPart[] Items
        {
            get { return _items; }
        }

        /// <summary>
        /// <inheritdoc cref="IMenuViewPart.Order"/>
        /// </summary>
        public long Order
        {
            get { return _order; }
        }

        /// <summary>
        /// <inheritdoc cref="IMenuViewPart.CompareTo(MenuViewPart)"/>
        /// </summary>
        public int CompareTo(MenuViewPart other)
        {
            // Ordering is by Order alone; two parts with equal Order compare as equal regardless
            // of key.
            return Order.CompareTo(other.Order);
        }

        #region Comparable

        /// <summary>
        /// <inheritdoc cref="IMenuViewPart.CompareTo(IMenuViewPart)"/>
        /// </summary>
        public int CompareTo(IMenuViewPart other)
        {
            // A null part sorts before any existing part, matching the usual IComparable contract.
            if (other == null)
            {
                return 1;
            }

            return Order.CompareTo(other.Order);
        }

        /// <summary>
        /// <inheritdoc cref="IMenuViewPart.CompareTo(object)"/>
        /// </summary>
        public int CompareTo(object obj)
        {
            // A non-menu object becomes null through the as cast and therefore compares as
            // greater.
            return CompareTo(obj as IMenuViewPart);
        }

        #endregion

        /// <summary>
        /// <inheritdoc cref="IMenuViewPart.InsertItem(IMenuViewPart)"/>
        /// </summary>
        public IMenuViewPart InsertItem(IMenuViewPart child)
        {
            // BinarySearch relies on Items already being sorted by Order; each insert keeps that
            // sorted order.
            int searchIndex = Array.BinarySearch(Items, child);
            // A negative result is the complement of the insertion point; with an equal Order the
            // found index is used, so the child goes before that match.
            int rightIndex = searchIndex < 0 ? ~searchIndex : searchIndex;
            // A new array is built so the existing part and its Items stay unchanged; the returned
            // part replaces it.
            IMenuViewPart[] newItems = new IMenuViewPart[Items.Length + 1];
            Array.Copy(Items, newItems, rightIndex);
            newItems[rightIndex] = child;
            // Copies the tail shifted by one, e.g. with 3 items and rightIndex 1, items 1 and 2
            // land at 2 and 3.
            Array.Copy(Items, rightIndex, newItems, rightIndex + 1, Items.Length - rightIndex);

            return new MenuViewPart(this, newItems);
        }

        /// <summary>
        /// <inheritdoc cref="IMenuViewPart.RemoveItem(UiKey, IMenuViewPart, int)"/>
        /// </summary>
        public bool RemoveItem(UiKey childKey, out IMenuViewPart newParent, out int removeIndex)
        {
            // Index is shifted by one so FirstOrDefault's 0 on no match becomes -1; a match at
            // position 0 yields 1 and then 0.
            removeIndex = Items.Select((x, i) => new
                                                     {
                                                         Index = i + 1,
                                                         x.Key
                                                     })
                               .Where(x => x.Key == childKey)
                               .Select(x => x.Index)
                               .FirstOrDefault() - 1;

            if (removeIndex >= 0)
            {
                // For a single child the new array is empty and neither copy runs.
                var newItems = new IMenuViewPart[Items.Length - 1];
                if (removeIndex > 0)
                {
                    //Копирует диапозон элементов из исходного массива в целевой массив
                    Array.Copy(Items, newItems, removeIndex);
                }
                // Skips the tail copy when the removed child was last, e.g. removing index 2 of 3
                // leaves length 2.
                if (removeIndex < newItems.Length)
                {
                    //Копирует диапозон элементов из исходного массива в целевой массив
                    Array.Copy(Items, removeIndex + 1, newItems, removeIndex,
                               newItems.Length - removeIndex);
                }
                newParent = new MenuViewPart(this, newItems);
                return true;
            }

            // When no child has the key, newParent is null and the current part stays as is.
            newParent = null;
            return false;
        }

        /// <summary>
        /// <inheritdoc cref="IMenuViewPart.ReplaceItem(IMenuViewPart, IMenuViewPart)"/>
        /// </summary>
        public IMenuViewPart ReplaceItem(IMenuViewPart previous, IMenuViewPart next)
        {
            // Lookup is by reference equality, so previous must be the exact instance held in
            // Items.
            int previousIndex = Array.IndexOf(Items, previous);

            if (previousIndex < 0)
            {
                throw new InvalidOperationException("Element to replace not found in Items collection");
            }

            IMenuViewPart[] newItems = new IMenuViewPart[Items.Length];
            Array.Copy(Items, newItems, Items.Length);
            // The replacement takes the old slot without re-sorting, even if its Order differs.
            newItems[previousIndex] = next;

            return new MenuViewPart(this, newItems);
        }

        /// <summary>
        /// <inheritdoc cref="IMenuViewPart.SetComponentModel(IBaseMenuItemModel)"/>
        /// </summary>
        public IMenuViewPart SetComponentModel(IBaseMenuItemModel model)
        {
            return new MenuViewPart(this, model);
        }
    }
}
