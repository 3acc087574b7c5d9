/*
 * Copies state between a live DataGridColumn and a GridBoxColumnLayout in both directions. Any
 * attached filter is handed to the mediator that FilterDescriptor picks for it. GetLayout captures
 * id, sort, width, visibility, display index and filter state. SetLayout applies everything except
 * display index and id, which GridBoxMediator handles while matching and ordering columns.
 */
using System.Windows;
using System.Windows.Controls;
using BrariVan.Common;
using BrariVan.Controls.GridBox;

namespace BrariVan.Controls.Serialization.GridBox {
    internal class GridBoxColumnMediator : IControlLayoutMediator {
        public void GetLayout(DependencyObject instance, ISerializableLayout layout) {
            Guard.ArgumentIsNotNull(instance, "instance");
            Guard.ArgumentIsNotNull(layout, "layout");

            // The casts throw if the caller passes any other column or layout type.
            var gridBoxColumn = (DataGridColumn)instance;
            var gridBoxColumnLayout = (GridBoxColumnLayout)layout;
            gridBoxColumnLayout.Reset();

            gridBoxColumnLayout.ColumnId = (string)gridBoxColumn.GetValue(GridBoxColumn.ColumnKeyProperty);
            gridBoxColumnLayout.SortDirection = gridBoxColumn.SortDirection;
            gridBoxColumnLayout.ColumnWidth = gridBoxColumn.Width;
            // Any visibility other than Visible, whether Hidden or Collapsed, is recorded as
            // hidden.
            gridBoxColumnLayout.IsColumnHidden = gridBoxColumn.Visibility != Visibility.Visible;
            gridBoxColumnLayout.DisplayIndex = gridBoxColumn.DisplayIndex;
            
            // Without a filter, the alias is cleared to empty so that Write emits no nested filter
            // struct.
            var filter = (DependencyObject)instance.GetValue(GridBoxColumn.FilterProperty);
            if (filter == null) {
                gridBoxColumnLayout.FilterAlias = string.Empty;
                gridBoxColumnLayout.FilterLayout = null;
                return;
            }

            var filterDescriptor = FilterDescriptor.SelectFilterDescriptor((IFilter)filter);
            gridBoxColumnLayout.FilterAlias = filterDescriptor.FilterAlias;
            gridBoxColumnLayout.FilterLayout = filterDescriptor.CreateLayout();
            filterDescriptor.CopyLayout(filter, gridBoxColumnLayout.FilterLayout);
        }

        public void SetLayout(ISerializableLayout layout, DependencyObject instance) {
            Guard.ArgumentIsNotNull(instance, "instance");
            Guard.ArgumentIsNotNull(layout, "layout");

            var gridBoxColumn = (DataGridColumn)instance;
            var gridBoxColumnLayout = (GridBoxColumnLayout)layout;
            
            // A hidden column is restored as Hidden, so a column captured while Collapsed comes
            // back Hidden.
            gridBoxColumn.Visibility = gridBoxColumnLayout.IsColumnHidden 
                                       ? Visibility.Hidden 
                                       : Visibility.Visible;

            gridBoxColumn.SortDirection = gridBoxColumnLayout.SortDirection;
            gridBoxColumn.Width = gridBoxColumnLayout.ColumnWidth;
            
            var filter = (DependencyObject)instance.GetValue(GridBoxColumn.FilterProperty);
            if (filter == null) {
                return;
            }

            var filterDescriptor = FilterDescriptor.SelectFilterDescriptor((IFilter)filter);
            // Saved filter state is applied only when its alias matches the column's current
            // filter kind. For example, a column that now has a ContainsFilter ignores saved
            // IntRangeFilter bounds. A missing saved filter layout leaves the current filter
            // unchanged.
            if (gridBoxColumnLayout.FilterLayout == null
                || filterDescriptor.FilterAlias != gridBoxColumnLayout.FilterAlias) {
                return;
            }

            filterDescriptor.CopyLayout(gridBoxColumnLayout.FilterLayout, filter);
        }
    }
}
