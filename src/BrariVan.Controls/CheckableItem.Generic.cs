/*
 * Wraps a CheckableItem so that callers get the item back as TItemType without casting, keeping a
 * typed copy alongside the object that the base class stores.
 */
namespace BrariVan.Controls
{
    /// <summary>
    /// Implements a specialized implementation of the CheckableItem class for item of type TItemType.
    /// </summary>
    public class CheckableItem<TItemType> : CheckableItem
    {
        private readonly TItemType _item;

        public CheckableItem(TItemType item, bool isChecked)
            : base(item, isChecked)
        {
            Common.Guard.ArgumentIsNotNull(item, "item");

            _item = item;
        }

        public CheckableItem(TItemType item, bool isChecked, string key, object displayValue)
            : base(item, isChecked, key, displayValue)
        {
            Common.Guard.ArgumentIsNotNull(item, "item");

            _item = item;
        }

        public new TItemType Item
        {
            get { return _item; }
        }

        public override object Clone()
        {
            // Key and DisplayValue are read through their getters, so when they were unset the
            // clone stores the item's ToString and the item itself instead of null.
            return new CheckableItem<TItemType>(Item, IsChecked, Key, DisplayValue);
        }
    }
}
