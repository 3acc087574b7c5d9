/*
 * Checked-list filter. On opening it builds VisibleItems with one CheckedListBoxFilterItem per
 * SourceItems value, checked when that value is in SelectedItems or, if SelectedItems is null,
 * checked for every value. Applying writes the checked values back to SelectedItems as an array.
 * IsAllSelected is kept in step both ways: any item's IsSelected change recomputes it, and setting
 * it pushes the value onto every item. Three flags keep these callbacks from feeding into one
 * another. Apply is enabled only while at least one item is checked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using BrariVan.Common;

namespace BrariVan.Controls.GridBox.FilterView
{
    internal sealed class CheckedListBoxFilterView : BaseFilterView
    {
        public static readonly DependencyProperty SourceItemsProperty =
            DependencyProperty.Register("SourceItems", typeof(IEnumerable),
                typeof(CheckedListBoxFilterView),
                new PropertyMetadata(null, null));
       
        /// <summary>
        /// Added as an owner of CheckedListBoxFilter's SelectedItems property, so both types use
        /// the same property identity; this owner adds its own change callback and a two-way
        /// default.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty =
            CheckedListBoxFilter.SelectedItemsProperty
                .AddOwner(typeof(CheckedListBoxFilterView),
                    new FrameworkPropertyMetadata(null, SelectedItemsChanged)
                    {
                        BindsTwoWayByDefault = true
                    });

        public static readonly DependencyProperty ItemTemplateProperty =
            ItemsControl.ItemTemplateProperty.AddOwner(typeof(CheckedListBoxFilterView));

        public static readonly DependencyProperty ItemTemplateSelectorProperty =
         ItemsControl.ItemTemplateSelectorProperty.AddOwner(typeof(CheckedListBoxFilterView));

        public static readonly DependencyProperty ItemStringFormatProperty =
            ItemsControl.ItemStringFormatProperty.AddOwner(typeof(CheckedListBoxFilterView));

        /// <summary>
        /// The empty default lets UpdateAllSelected and OnFilterCanBeApplied enumerate VisibleItems
        /// before the view is first opened.
        /// </summary>
        internal static readonly DependencyProperty VisibleItemsProperty =
            DependencyProperty.Register("VisibleItems", typeof(IEnumerable<CheckedListBoxFilterItem>),
                typeof(CheckedListBoxFilterView),
                new PropertyMetadata(Enumerable.Empty<CheckedListBoxFilterItem>(), OnVisibleItemsChanged));

        internal static readonly DependencyProperty IsAllSelectedProperty =
        DependencyProperty.Register("IsAllSelected", typeof(bool),
                typeof(CheckedListBoxFilterView),
                new FrameworkPropertyMetadata(false, IsAllCheckedChanged)
                {
                    BindsTwoWayByDefault = true
                });

        /// <summary>
        /// Set while the view writes SelectedItems itself, so the change callback does not rebuild
        /// the checks from a value that already matches them.
        /// </summary>
        private bool _isUpdatingSelectedItems;

        /// <summary>
        /// Set while IsAllSelected is recomputed from the items, so OnIsAllCheckedChanged does not
        /// push that value back onto every item.
        /// </summary>
        private bool _isUpdatingAllSelected;

        /// <summary>
        /// Set while every item is being set from IsAllSelected, so item notifications that arrive
        /// during the loop do not recompute it. The loop reads IsAllSelected once per item: with
        /// three unchecked items and IsAllSelected set to true, a recompute after the first item
        /// would give false and uncheck the other two.
        /// </summary>
        private bool _isUpdatingIndividualCheckedItems;

        /// <summary>
        /// Holds the single merged subscription to the current VisibleItems' IsSelected changes; it
        /// is disposed and replaced whenever VisibleItems changes.
        /// </summary>
        readonly List<IDisposable> _anchors = new List<IDisposable>();

        static CheckedListBoxFilterView()
        {
            FrameworkElement.DefaultStyleKeyProperty
                .OverrideMetadata(typeof(CheckedListBoxFilterView),
                    new FrameworkPropertyMetadata(typeof(CheckedListBoxFilterView)));
        }

        public IEnumerable SourceItems
        {
            get { return (IEnumerable)GetValue(SourceItemsProperty); }
            set { SetValue(SourceItemsProperty, value); }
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
            get { return (string) GetValue(ItemStringFormatProperty); }
            set { SetValue(ItemStringFormatProperty, value); }
        }

        internal IEnumerable<CheckedListBoxFilterItem> VisibleItems
        {
            get { return (IEnumerable<CheckedListBoxFilterItem>) GetValue(VisibleItemsProperty); }
            set { SetValue(VisibleItemsProperty, value); }
        }

        internal bool IsAllSelected
        {
            get { return (bool)GetValue(IsAllSelectedProperty); }
            set { SetValue(IsAllSelectedProperty, value); }
        }

        protected override void OnFilterCanBeApplied(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Apply needs at least one checked item, so an empty selection can never be committed.
            e.CanExecute = VisibleItems != null && VisibleItems.Any(i => i.IsSelected);
        }

        /// <summary>
        /// The flag suppresses OnSelectedItemsChanged, because the checks already match the value
        /// being written. This always returns true, so filter-changed fires even when the selection
        /// is unchanged.
        /// </summary>
        protected override bool ApplyFilterOverride()
        {
            try
            {
                _isUpdatingSelectedItems = true;

                SelectedItems =
                    VisibleItems
                        .Where(i => i.IsSelected)
                        .Select(i => i.Item)
                        .ToArray();
            }
            finally
            {
                _isUpdatingSelectedItems = false;
            }

            return true;
        }

        /// <summary>
        /// Each opening rebuilds the checks from the current SourceItems and SelectedItems, which
        /// discards any unapplied edits from the previous opening.
        /// </summary>
        protected override void OnOpened(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            OnSourceItemsChanged();
        }

        private static void SelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CheckedListBoxFilterView) d).OnSelectedItemsChanged();
        }

        private static void IsAllCheckedChanged(DependencyObject d,
           DependencyPropertyChangedEventArgs e)
        {
            ((CheckedListBoxFilterView) d).OnIsAllCheckedChanged();
        }

        private static void OnVisibleItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CheckedListBoxFilterView)d).OnVisibleItemsChanged();
        }

        /// <summary>
        /// The old subscription is disposed first so that items from a replaced list no longer
        /// drive IsAllSelected. The header state is then recomputed for the new list, and one
        /// merged stream of every item's IsSelected changes keeps it current.
        /// </summary>
        private void OnVisibleItemsChanged()
        {
            foreach (var disposable in _anchors)
            {
                disposable.Dispose();
            }

            _anchors.Clear();

            UpdateAllSelected();

            _anchors.Add(
                VisibleItems.Select(
                    v => PropertyChangeHelper.ObservePropertyChange(v, (CheckedListBoxFilterItem q) => q.IsSelected))
                    .Merge().Subscribe(x => UpdateAllSelected()));
        }

        private void UpdateAllSelected()
        {
            if(_isUpdatingIndividualCheckedItems)
                return;

            try
            {
                _isUpdatingAllSelected = true;
                // All returns true for an empty list, so with no items the select-all box is
                // checked.
                IsAllSelected = VisibleItems.All(i => i.IsSelected);
            }
            finally
            {
                _isUpdatingAllSelected = false;
            }
        }

        private void OnIsAllCheckedChanged()
        {
            if (_isUpdatingAllSelected)
                return;

            try
            {
                _isUpdatingIndividualCheckedItems = true;

                foreach (var checkedListBoxFilterItem in VisibleItems)
                {
                    checkedListBoxFilterItem.IsSelected = IsAllSelected;
                }
            }
            finally
            {
                _isUpdatingIndividualCheckedItems = false;
            }
        }

        /// <summary>
        /// Clears every check, then re-checks the items whose Item equals a selected value.
        /// Selected values with no matching item are ignored, and a null SelectedItems leaves
        /// everything unchecked.
        /// </summary>
        private void OnSelectedItemsChanged()
        {
            if (_isUpdatingSelectedItems)
                return;

            if (VisibleItems == null)
                return;

            foreach (var checkedListBoxFilterItem in VisibleItems)
            {
                checkedListBoxFilterItem.IsSelected = false;
            }
            if (SelectedItems == null)
                return;
            foreach (var selectedItem in SelectedItems)
            {
                // Equals(object, object) is used here, so boxed value types and types that
                // override Equals match by value rather than by reference.
                var item = VisibleItems.SingleOrDefault(i => Equals(i.Item, selectedItem));
                if (item != null)
                {
                    item.IsSelected = true;
                }
            }
        }

        private void OnSourceItemsChanged()
        {
            try
            {
                _isUpdatingSelectedItems = true;
                // A null SelectedItems means no filter is set yet, so every source value starts
                // checked. For example, sources A, B and C with SelectedItems null give three
                // checked items, and SelectedItems is then set to A, B and C.
                var selectedItems = SelectedItems != null ? SelectedItems.Cast<object>() : SourceItems != null ? SourceItems.Cast<object>().ToArray() : Enumerable.Empty<object>();

                // ToArray creates the item objects once. A deferred Select would create fresh
                // items on every enumeration, and the check states and subscriptions would then
                // not apply to the items that are displayed.
                VisibleItems = SourceItems != null ? SourceItems.Cast<object>().Select(c =>
                    new CheckedListBoxFilterItem()
                    {
                        Item = c,
                        IsSelected = selectedItems.Contains(c)
                    }).ToArray() : Enumerable.Empty<CheckedListBoxFilterItem>();

                // Written back under the flag, so the bound source receives the effective
                // selection without the callback resetting the checks just built.
                SelectedItems = selectedItems;
            }
            finally
            {
                _isUpdatingSelectedItems = false;
            }
        }
    }
}
