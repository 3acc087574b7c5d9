/*
 * Implements Ctrl-click multi-column sorting for a DataGrid. It keeps the grid's
 * Items.SortDescriptions, each column's sort glyph and a remembered direction per column in step.
 * OnAttached seeds the view with a descending key on the default column and hooks Sorting.
 * OnSorting then either edits the key list in place (Ctrl held) or replaces it with the clicked
 * column plus the default column as tie-breaker (no modifier). After each change the live
 * collection is pushed to SortDescriptions under _isChanging, so OnSortDescriptionChanged only
 * applies values set from outside: it copies them into the view and restores column glyphs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BrariVan.Common;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{
    [Obsolete("Is not used. Need to be merged with SingleSorting behavior before use.", true)]
    public class DataGridMultiSortingBehavior : Behavior<DataGrid>
    {
        /// <summary>
        /// Remembers, per column, the direction it last had; it is used when an unsorted column is
        /// sorted again, and is Descending until first set.
        /// </summary>
        public static readonly DependencyProperty LastSortDirectionProperty =
            DependencyProperty.RegisterAttached("LastSortDirection", typeof(ListSortDirection), typeof(DataGridColumn),
                new PropertyMetadata(ListSortDirection.Descending));

        /// <summary>
        /// Bindable mirror of the view's sort keys; an outside write replaces the view's keys, and
        /// internal writes go through UpdateSortDescriptions.
        /// </summary>
        public static readonly DependencyProperty SortDescriptionsProperty =
            DependencyProperty.Register("SortDescriptions", typeof(SortDescriptionCollection),
                typeof(DataGridMultiSortingBehavior),
                new PropertyMetadata(OnSortDescriptionChanged));

        /// <summary>
        /// True only while UpdateSortDescriptions publishes the view's own collection, so the
        /// change callback does not feed that collection back into the view.
        /// </summary>
        private bool _isChanging;

        /// <summary>
        /// Set when the user Ctrl-added the default column as a key. While set, that key is treated
        /// like any other key rather than re-appended as the trailing tie-breaker, and its column
        /// receives a glyph.
        /// </summary>
        private bool _isDefaultSortColumnIsMemberOfMultiSelect;

        public string DefaultSortColumnPropertyName { get; set; }

        public SortDescriptionCollection SortDescriptions
        {
            get { return (SortDescriptionCollection)GetValue(SortDescriptionsProperty); }
            set { SetValue(SortDescriptionsProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // The default column name must be set before attaching, since it is both the initial
            // key and the tie-breaking key.
            Guard.ArgumentIsNotNull(DefaultSortColumnPropertyName, nameof(DefaultSortColumnPropertyName));

            AssociatedObject.Items.SortDescriptions
                .Add(new SortDescription(DefaultSortColumnPropertyName, ListSortDirection.Descending));
            AssociatedObject.Sorting += OnSorting;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Sorting -= OnSorting;
            base.OnDetaching();
        }

        private static void SetLastSortDirection(DependencyObject element, ListSortDirection value)
        {
            element.SetValue(LastSortDirectionProperty, value);
        }

        private static ListSortDirection GetLastSortDirection(DependencyObject element)
        {
            return (ListSortDirection)element.GetValue(LastSortDirectionProperty);
        }

        private static void
            OnSortDescriptionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var updatedGrid = (DataGridMultiSortingBehavior)d;

            // Skips the echo from UpdateSortDescriptions and any value that is not a collection,
            // such as null, so clearing the property leaves the view's sort unchanged.
            if (e.NewValue is SortDescriptionCollection descriptions && !updatedGrid._isChanging)
            {
                updatedGrid.AssociatedObject.Items.SortDescriptions.Clear();

                foreach (var description in descriptions)
                {
                    updatedGrid.AssociatedObject.Items.SortDescriptions.Add(description);
                }

                // Sets glyphs from the new keys; glyphs on columns that are not in the list are
                // not cleared here.
                UpdateColumnSort(updatedGrid.AssociatedObject, updatedGrid.DefaultSortColumnPropertyName);
                updatedGrid.AssociatedObject.Items.Refresh();
            }
        }

        /// <summary>
        /// Sets each sorted column's glyph from its key, skipping the default column's key. Each
        /// other key must match exactly one column through GetSortMemberPath, otherwise Single
        /// throws InvalidOperationException.
        /// </summary>
        private static void UpdateColumnSort(DataGrid dataGrid, string defaultSortColumnPropertyName)
        {
            foreach (var desc in dataGrid.Items.SortDescriptions)
            {
                if (desc.PropertyName != defaultSortColumnPropertyName)
                {
                    dataGrid.Columns
                        .Single(c => GetSortMemberPath(c) == desc.PropertyName).SortDirection = desc.Direction;
                }
            }
        }

        /// <summary>
        /// Resolves the property a column sorts by: an explicit SortMemberPath wins, then the
        /// Binding's XPath, then its Path. For example, a column bound to Path=Name with no
        /// SortMemberPath yields "Name"; a column without a Binding returns its empty or null
        /// SortMemberPath.
        /// </summary>
        private static string GetSortMemberPath(DataGridColumn column)
        {
            var sortPropertyName = column.SortMemberPath;

            if (string.IsNullOrEmpty(sortPropertyName))
            {
                if (column is DataGridBoundColumn dataGridBoundColumn)
                {
                    if (dataGridBoundColumn.Binding is Binding binding)
                    {
                        if (!string.IsNullOrEmpty(binding.XPath))
                        {
                            sortPropertyName = binding.XPath;
                        }
                        else if (binding.Path != null)
                        {
                            sortPropertyName = binding.Path.Path;
                        }
                    }
                }
            }

            return sortPropertyName;
        }

        /// <summary>
        /// Returns the index of the first key whose name equals sortPropertyName under
        /// string.Compare (culture-aware, case-sensitive), or -1 if none matches; for [Name, Date]
        /// and "Date" it returns 1.
        /// </summary>
        private static int FindSortDescription(IEnumerable<SortDescription> sortDescriptions, string sortPropertyName)
        {
            int sortDescriptionPosition = -1;
            var currentPosition = 0;
            foreach (var sortDescription in sortDescriptions)
            {
                if (string.Compare(sortDescription.PropertyName, sortPropertyName) == 0)
                {
                    sortDescriptionPosition = currentPosition;
                    break;
                }
                else
                {
                    currentPosition++;
                }
            }

            return sortDescriptionPosition;
        }

        /// <summary>
        /// Ctrl-click edits the key list, any other modifier cancels the click, and a plain click
        /// resets to a single-column sort; each path that changes keys marks the event handled, so
        /// the grid's built-in sort does not run.
        /// </summary>
        private void OnSorting(object sender, DataGridSortingEventArgs e)
        {
            var sortPropertyName = GetSortMemberPath(e.Column);

            // Exact comparison: Ctrl combined with Shift or Alt skips this block and falls through
            // to the cancel below.
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                int position = FindSortDescription(AssociatedObject.Items.SortDescriptions, sortPropertyName);

                // Ctrl-click cycles a column: an unsorted column is added with its remembered
                // direction, Descending becomes Ascending, and Ascending removes the key.
                if (e.Column.SortDirection == ListSortDirection.Ascending)
                {
                    if (position != -1)
                    {
                        e.Column.SortDirection = null;
                        AssociatedObject.Items.SortDescriptions.RemoveAt(position);

                        // Removing a Ctrl-added default key puts it back as the trailing
                        // descending tie-breaker.
                        if (_isDefaultSortColumnIsMemberOfMultiSelect &&
                            sortPropertyName == DefaultSortColumnPropertyName)
                        {
                            _isDefaultSortColumnIsMemberOfMultiSelect = false;
                            AssociatedObject.Items.SortDescriptions.Add(new SortDescription(
                                DefaultSortColumnPropertyName, ListSortDirection.Descending));
                        }
                    }
                }
                else if (e.Column.SortDirection == ListSortDirection.Descending)
                {
                    if (position != -1)
                    {
                        e.Column.SortDirection = ListSortDirection.Ascending;
                        AssociatedObject.Items.SortDescriptions[position] =
                            new SortDescription(sortPropertyName, ListSortDirection.Ascending);
                    }
                }
                else
                {
                    // An unsorted column comes back in the direction it last had, which is
                    // Descending on first use.
                    var initialSortDirection = GetLastSortDirection(e.Column);
                    e.Column.SortDirection = initialSortDirection;

                    // The trailing default entry, unless Ctrl-added, is dropped so the new key
                    // precedes it, then re-added last.
                    // For example, [B desc, Default desc] plus A with last direction Descending
                    // gives [B desc, A desc, Default desc].
                    foreach (var item in AssociatedObject.Items.SortDescriptions
                        .Where(x => !_isDefaultSortColumnIsMemberOfMultiSelect &&
                                    x.PropertyName == DefaultSortColumnPropertyName).ToArray())
                    {
                        AssociatedObject.Items.SortDescriptions.Remove(item);
                    }

                    AssociatedObject.Items.SortDescriptions.Add(new SortDescription(sortPropertyName,
                        initialSortDirection));

                    // Ctrl-adding the default column itself turns it into a regular key; otherwise
                    // the trailing default is appended again, unless it is already a Ctrl-added
                    // key earlier in the list.
                    if (sortPropertyName == DefaultSortColumnPropertyName)
                    {
                        _isDefaultSortColumnIsMemberOfMultiSelect = true;
                    }
                    else if (!_isDefaultSortColumnIsMemberOfMultiSelect)
                    {
                        AssociatedObject.Items.SortDescriptions.Add(new SortDescription(DefaultSortColumnPropertyName,
                            ListSortDirection.Descending));
                    }
                }

                SetLastSortDirection(e.Column, e.Column.SortDirection ?? ListSortDirection.Descending);

                // Re-applies remembered directions to every column that has a key, leaving out
                // default-column columns unless the default was Ctrl-added, so the tie-breaker
                // shows no glyph.
                foreach (var column in AssociatedObject.Columns
                    .Where(x => _isDefaultSortColumnIsMemberOfMultiSelect ||
                                GetSortMemberPath(x) != DefaultSortColumnPropertyName)
                    .Where(x => AssociatedObject.Items.SortDescriptions
                        .Any(z => GetSortMemberPath(x) == z.PropertyName)))
                {
                    column.SortDirection = GetLastSortDirection(column);
                }

                AssociatedObject.Items.Refresh();
                UpdateSortDescriptions();
            }

            // Also reached after the Ctrl block, which ends the event here; Shift or Alt clicks
            // change nothing and only suppress the grid's sort.
            if (Keyboard.Modifiers != ModifierKeys.None)
            {
                e.Handled = true;
                return;
            }

            // A column with no resolvable sort path is left unhandled, so the grid's own sorting
            // applies to it.
            if (!string.IsNullOrEmpty(sortPropertyName))
            {
                foreach (var column in AssociatedObject.Columns.Where(x => x != e.Column))
                {
                    column.SortDirection = null;
                }

                // A plain click toggles between Descending and Ascending, and an unsorted column
                // starts from its remembered direction; UpdateSort always adds the default column
                // as a descending key after it.
                if (e.Column.SortDirection == ListSortDirection.Descending)
                {
                    e.Column.SortDirection = ListSortDirection.Ascending;
                    UpdateSort(sortPropertyName, ListSortDirection.Ascending, ListSortDirection.Descending);
                    e.Handled = true;
                }
                else if (e.Column.SortDirection == ListSortDirection.Ascending)
                {
                    e.Column.SortDirection = ListSortDirection.Descending;
                    UpdateSort(sortPropertyName, ListSortDirection.Descending, ListSortDirection.Descending);
                    e.Handled = true;
                }
                else
                {
                    var initialSortDirection = GetLastSortDirection(e.Column);
                    e.Column.SortDirection = initialSortDirection;
                    UpdateSort(sortPropertyName, initialSortDirection, ListSortDirection.Descending);
                    e.Handled = true;
                }


                SetLastSortDirection(e.Column, e.Column.SortDirection ?? ListSortDirection.Descending);
                UpdateSortDescriptions();
            }
        }

        /// <summary>
        /// Publishes the view's live key collection with _isChanging set, so
        /// OnSortDescriptionChanged skips it instead of clearing and refilling the view from that
        /// same collection.
        /// </summary>
        private void UpdateSortDescriptions()
        {
            _isChanging = true;
            SortDescriptions = AssociatedObject.Items.SortDescriptions;
            _isChanging = false;
        }

        /// <summary>
        /// Replaces the whole sort with two keys: the clicked column, then the default column as
        /// tie-breaker, which is then no longer a Ctrl-added key.
        /// </summary>
        private void UpdateSort(string sortPropertyName, ListSortDirection sortDirection,
            ListSortDirection defaultColumnsort)
        {
            _isDefaultSortColumnIsMemberOfMultiSelect = false;
            AssociatedObject.Items.SortDescriptions.Clear();
            AssociatedObject.Items.SortDescriptions.Add(new SortDescription(sortPropertyName, sortDirection));
            AssociatedObject.Items.SortDescriptions.Add(new SortDescription(DefaultSortColumnPropertyName,
                defaultColumnsort));
            AssociatedObject.Items.Refresh();
        }
    }
}
