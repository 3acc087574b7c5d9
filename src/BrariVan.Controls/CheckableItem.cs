using System;

namespace BrariVan.Controls
{
    /// <summary>
    /// Wraps a value with a checked flag, an optional key and an optional display value for
    /// checkable lists.
    /// </summary>
    public class CheckableItem : Common.NotificationModel, ICheckableItem, ICloneable
    {
        private readonly string _key;

        private readonly object _item;

        private readonly object _displayValue;

        private bool _isChecked;

        /// <summary>
        /// Initialize an instance of the CheckableItem class using the provided values for its mandatory properties.
        /// </summary>
        public CheckableItem(object item, bool isChecked)
        {
            // Item must not be null, because Key and DisplayValue fall back on it.
            Common.Guard.ArgumentIsNotNull(item, "item");

            _item = item;
            _isChecked = isChecked;
        }

        /// <summary>
        /// Initialize an instance of the CheckableItem class using the provided values for its properties.
        /// </summary>
        public CheckableItem(object item, bool isChecked, string key, object displayValue)
        {
            Common.Guard.ArgumentIsNotNull(item, "item");

            _item = item;
            _isChecked = isChecked;
            _key = key;
            _displayValue = displayValue;
        }

        /// <summary>
        /// Gets the internal item of the CheckableItem object. This is the value that will be used for the calculation of the Selected Items property.
        /// </summary>
        public object Item
        {
            get { return _item; }
        }

        /// <summary>
        /// Gets the key of the CheckableItem, used to determine what is the type to which it belong to.
        /// </summary>
        public string Key
        {
            // Falls back on the item's ToString when no key is given.
            get { return _key ?? _item.ToString(); }
        }

        /// <summary>
        /// Gets or sets value that indicates whether the item is checked or unchecked. If the item is checked, the Item object is part of the Selected Items property.
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // UpdateProperty presumably notifies only on a real change. IsChecked is the only
                // mutable state.
                UpdateProperty(() => IsChecked, ref _isChecked, value);
            }
        }

        /// <summary>
        /// Gets the value that should be used for binding with the DisplayMemberPath property.
        /// </summary>
        public object DisplayValue
        {
            // Falls back on the item itself when no display value is given.
            get { return _displayValue ?? _item; }
        }

        public virtual object Clone()
        {
            // The clone shares the same Item reference. It also fixes the computed Key and
            // DisplayValue as explicit values.
            return new CheckableItem(Item, IsChecked, Key, DisplayValue);
        }
    }
}
