/*
 * A separator line or header that belongs to a group of items and shows only when that group has a
 * visible item. A header also needs a non-empty title. A plain separator also needs a visible item
 * after it in the NextInList chain, and that item must not be another plain separator; this keeps
 * two lines from appearing back to back or at the end of the menu. The item list is copied at
 * construction and each item is subscribed. A destroyed item is removed immediately, and an item's
 * visibility change re-raises this separator's own change event. Title changes also re-raise
 * visibility, because headers depend on the title.
 */
using System.Collections.Generic;
using System.Linq;
using GarlaTro.Magneto.UI.Menu.Models;
using GarlaTro.UI.Contracts.Menuitem;

namespace GarlaTro.Magneto.UI.Menu.ViewModels
{
    internal sealed class MagnetoMenuSeparatorViewModel : BaseMagnetoMenuItemViewModel<ISeparatorMenuItemModel>, IMagnetoMenuSeparatorViewModel
    {
        private readonly bool _isHeader;
        /// <summary>
        /// A private copy of the group's items. Removal, disposal, visibility checks and the Items
        /// snapshot all lock on it.
        /// </summary>
        private readonly List<IMagnetoMenuItemViewModel> _items;

        public MagnetoMenuSeparatorViewModel(ISeparatorMenuItemModel component, IEnumerable<IMagnetoMenuItemViewModel> items, bool isHeader)
            : base(component)
        {
            _isHeader = isHeader;
            _items = items.ToList();
            _items.ForEach(BindItem);
        }

        public bool IsHeader { get { return _isHeader; } }
        /// <summary>
        /// A copy is taken under the lock, so callers enumerate a snapshot of the list
        /// without it.
        /// </summary>
        public IEnumerable<IMagnetoMenuItemViewModel> Items { get { lock (_items) { return _items.ToList(); } } }

        #region Overrides of BaseMagnetoMenuItemViewModel<ISeparatorMenuItemModel>

        protected override string GetTitle()
        {
            // A null title becomes an empty string; for example, "Recent" is returned as "RECENT".
            return (Component.Title ?? string.Empty).ToUpperInvariant();
        }

        protected override void OnTitleChanged()
        {
            base.OnTitleChanged();

            // A header's visibility depends on its title, so any title change must also
            // re-evaluate IsVisible.
            RaiseIsVisibleChanged();
        }

        protected override void OnDispose()
        {
            base.OnDispose();

            lock (_items)
            {
                // Items are only unsubscribed, not disposed. The builder also places these same
                // items directly in the parent list.
                _items.ForEach(UnbindItem);
            }
        }

        protected override bool GetIsVisible()
        {
            if (_isHeader)
            {
                // This check reads the raw Component.Title, not the upper-cased one. A null or
                // empty title hides the header whatever its items are.
                if (string.IsNullOrEmpty(Component.Title))
                {
                    return false;
                }
            }
            else
            {
                // The search starts at this separator's NextInList and skips hidden items.
                var next = GetNextVisibleItem(this);
                if (next == null)
                {
                    return false;
                }

                var separator = next as IMagnetoMenuSeparatorViewModel;
                // If another plain separator follows, this one would duplicate it, so this one
                // hides. A header following it does not hide it.
                if (separator != null && !separator.IsHeader)
                {
                    return false;
                }
            }

            // Both kinds of separator still need at least one visible item in their own group.
            lock (_items)
            {
                foreach (var item in _items)
                {
                    if (item.IsVisible)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        #endregion

        private IMagnetoMenuItemViewModel GetNextVisibleItem(IMagnetoMenuItemViewModel current)
        {
            // Recurses once per hidden item until it reaches a visible item or the end of the
            // chain, which returns null.
            var result = current.NextInList;
            if (result == null || result.IsVisible)
            {
                return result;
            }

            return GetNextVisibleItem(result);
        }

        private void OnItemDestroyed(object sender, System.EventArgs e)
        {
            RemoveItem((IMagnetoMenuItemViewModel)sender);
        }

        private void RemoveItem(IMagnetoMenuItemViewModel item)
        {
            UnbindItem(item);

            lock (_items)
            {
                // Unlike in the region, removal here happens synchronously on the calling thread.
                _items.Remove(item);
            }

            RaiseIsVisibleChanged();
        }

        private void BindItem(IMagnetoMenuItemViewModel item)
        {
            item.IsVisibleChanged += OnItemIsVisibleChanged;
            item.Destroyed += OnItemDestroyed;
        }

        private void UnbindItem(IMagnetoMenuItemViewModel item)
        {
            item.IsVisibleChanged -= OnItemIsVisibleChanged;
            item.Destroyed -= OnItemDestroyed;
        }

        private void OnItemIsVisibleChanged(object sender, System.EventArgs e)
        {
            RaiseIsVisibleChanged();
        }
    }
}
