/*
 * Pairs one source value with a checked flag for the checked-list filter; both setters go through
 * the base's UpdateProperty, and the view observes IsSelected on each item.
 */
using BrariVan.Common;

namespace BrariVan.Controls.GridBox.FilterView
{
    internal class CheckedListBoxFilterItem : NotificationModel
    {
        private object _item;

        public object Item
        {
            get { return _item; }
            set { UpdateProperty(() => Item, ref _item, value); }
        }

        private bool _isSelected;

        public bool IsSelected
        {
            get { return _isSelected; }
            set { UpdateProperty(() => IsSelected, ref _isSelected, value); }
        }
    }
}
