/*
 * A grid filter that passes a row when the row's bound value equals one of the selected candidate
 * Items. A selection that is null, empty or as long as Items counts as no filter, and then every
 * row matches. A selection can be restored from strings through SelectItems. If Items is not set
 * yet, the strings are kept in _initialSelectedItems and applied when Items changes. Each
 * selection change recomputes IsEmpty and the watermark, and stores the string form of the
 * selection so it can be applied again after Items is replaced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GarlaTro.UI.Utility;

namespace BrariVan.Controls.GridBox
{
    public class CheckedListBoxFilter : BindableFilter
    {
        /// <summary>
        /// String forms of the selection to apply on the next Items change. This is null while the
        /// filter is empty.
        /// </summary>
        private string[] _initialSelectedItems;

        public IEnumerable Items
        {
            get { return (IEnumerable)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        public IEnumerable SelectedItems
        {
            get { return (IEnumerable)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public DataTemplateSelector ItemTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(ItemTemplateSelectorProperty); }
            set { SetValue(ItemTemplateSelectorProperty, value); }
        }

        public string ItemStringFormat
        {
            get { return (string)GetValue(ItemStringFormatProperty); }
            set { SetValue(ItemStringFormatProperty, value); }
        }

        public IValueConverter ItemConverter
        {
            get { return (IValueConverter)GetValue(ItemConverterProperty); }
            set { SetValue(ItemConverterProperty, value); }
        }

        public object ItemConverterParameter
        {
            get { return GetValue(ItemConverterParameterProperty); }
            set { SetValue(ItemConverterParameterProperty, value); }
        }

        /// <summary>
        /// Matching uses object.Equals, so a selected item must equal the bound value itself, type
        /// included. For example, with Items {A, B, C} and {A, B} selected, a row with value C
        /// fails. With all three selected, every row passes.
        /// </summary>
        public override bool Match(object row)
        {
            bool isEmptyFilter;
            object[] selection = GetSelection(out isEmptyFilter);
            if (isEmptyFilter)
            {
                return true;
            }

            var valueToCompare = ComputeBindingValue(row);
            return selection.Any(i => object.Equals(i, valueToCompare));
        }

        public override void Clear()
        {
            // Selecting every item makes GetSelection report an empty filter. With no Items, the
            // empty sequence has the same effect.
            SelectedItems = Items != null ? Items.Cast<object>().ToArray() : Enumerable.Empty<object>();
        }

        /// <summary>
        /// For example, two selected items give "2 items" and one gives "1 item". IsEmpty is the
        /// value set by the last OnFilterChanged.
        /// </summary>
        public override string ToString()
        {
            int count = this.SelectedItems == null ? 0 : this.SelectedItems.Cast<object>().Count();
            string plural = count != 1 ? "s" : string.Empty;
            return IsEmpty ? string.Empty : $"{count} item{plural}";
        }

        public static readonly DependencyProperty ItemsProperty =
            DependencyProperty.Register(nameof(Items), typeof(IEnumerable), typeof(CheckedListBoxFilter), new PropertyMetadata(null, OnItemsChanged));

        /// <summary>
        /// This property binds two-way by default, so a bound selection list writes the user's
        /// choice back here.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register(nameof(SelectedItems), typeof(IEnumerable), typeof(CheckedListBoxFilter),
                                        new FrameworkPropertyMetadata(null, OnSelectedItemsChanged) { BindsTwoWayByDefault = true });

        /// <summary>
        /// These template properties are shared with ItemsControl through AddOwner, so they keep
        /// ItemsControl's metadata.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateProperty =
            ItemsControl.ItemTemplateProperty.AddOwner(typeof(CheckedListBoxFilter));

        public static readonly DependencyProperty ItemTemplateSelectorProperty =
            ItemsControl.ItemTemplateSelectorProperty.AddOwner(typeof(CheckedListBoxFilter));

        public static readonly DependencyProperty ItemStringFormatProperty =
            ItemsControl.ItemStringFormatProperty.AddOwner(typeof(CheckedListBoxFilter));

        /// <summary>
        /// Used only when restoring a selection from strings. Each string is passed through
        /// ConvertBack with the invariant culture.
        /// </summary>
        public static readonly DependencyProperty ItemConverterProperty =
            DependencyProperty.Register(nameof(ItemConverter), typeof(IValueConverter), typeof(CheckedListBoxFilter));

        public static readonly DependencyProperty ItemConverterParameterProperty =
            DependencyProperty.Register(nameof(ItemConverterParameter), typeof(object), typeof(CheckedListBoxFilter));

        /// <summary>
        /// When Items is still null, selectedItems must not be null, because ToArray is called on
        /// it.
        /// </summary>
        internal void SelectItems(IEnumerable<string> selectedItems)
        {
            if (Items == null)
            {
                _initialSelectedItems = selectedItems.ToArray();
                return;
            }

            SetSelectedItems(selectedItems);
        }

        protected override void OnFilterChanged()
        {
            bool isEmptyFilter;
            GetSelection(out isEmptyFilter);

            // IsEmpty is set before ToString is called, because ToString reads it.
            IsEmpty = isEmptyFilter;
            WatermarkText = ToString();
            // The selection is stored by ToString of each item, so it can be matched again against
            // a replaced Items collection.
            _initialSelectedItems = !IsEmpty ? SelectedItems?.Cast<object>().Select(o => o.ToString()).ToArray() : null;

            base.OnFilterChanged();
        }

        private static void OnItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CheckedListBoxFilter)d).OnItemsChanged();
        }

        private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CheckedListBoxFilter)d).OnFilterChanged();
        }

        private void SetSelectedItems(IEnumerable<string> selection)
        {
            if (Items != null)
            {
                // A null or empty selection means every item is selected, which is the same as no
                // filter.
                var selectedItems = selection != null && selection.Any() ? this.ConvertSelectionToItems(selection) : this.Items.Cast<object>();
                
                // Assigning only on a real difference avoids a needless change callback.
                // SequenceEqual is order-sensitive, so the same items in another order still count
                // as a change.
                if (!(SelectedItems == null ? Enumerable.Empty<object>() : SelectedItems.Cast<object>()).SequenceEqual(selectedItems))
                {
                    SelectedItems = selectedItems;
                }
            }
        }

        /// <summary>
        /// Without a converter, an item is kept when its ToString equals one of the strings. With a
        /// converter, each string is converted back and items are matched by default object
        /// equality. If building the set throws, the error is logged and every item is returned,
        /// which means no filter. The returned sequences are lazy and are evaluated by the caller.
        /// </summary>
        private IEnumerable<object> ConvertSelectionToItems(IEnumerable<string> selection)
        {
            try
            {
                var converter = this.ItemConverter;
                if (converter == null)
                {
                    var selectionSet = new HashSet<string>(selection);
                    return this.Items.Cast<object>().Select(item => new { item, itemAsString = item.ToString() }).Where(a => selectionSet.Contains(a.itemAsString)).Select(a => a.item);
                }
                else
                {
                    var converterParameter = this.ItemConverterParameter;
                    var selectionSet = new HashSet<object>(selection.Select(item => converter.ConvertBack(item, typeof(object), converterParameter, CultureInfo.InvariantCulture)));
                    return this.Items.Cast<object>().Where(selectionSet.Contains);
                }
            }
            catch (Exception e)
            {
                ExceptionLogger.LogError(e);
                return this.Items.Cast<object>();
            }
        }

        private void OnItemsChanged()
        {
            this.SetSelectedItems(_initialSelectedItems);
        }

        /// <summary>
        /// The length comparison only counts items. For example, with 3 Items, any 3 selected
        /// values count as an empty filter and an empty array is returned.
        /// </summary>
        private object[] GetSelection(out bool isEmptyFilter)
        {
            isEmptyFilter = false;
            var selectedItems = this.SelectedItems;
            if (selectedItems == null)
            {
                isEmptyFilter = true;
                return new object[0];
            }

            var selection = selectedItems.Cast<object>().ToArray();
            if (selection.Length == 0)
            {
                isEmptyFilter = true;
                return new object[0];
            }

            var itemsCount = this.Items != null ? this.Items.Cast<object>().Count() : 0;
            if (selection.Length == itemsCount)
            {
                isEmptyFilter = true;
                return new object[0];
            }

            return selection;
        }
    }
}
