/*
 * Copies the whole grid's state in both directions. GetLayout records the horizontal offset and
 * one column layout per column, in Columns order. SetLayout wraps the restore in
 * BeginLayoutRestore and EndLayoutRestore. It applies column layouts in saved display order and
 * then sets the offset, using a single GridBoxColumnMediator for all columns.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BrariVan.Common;
using BrariVan.Controls.GridBox;

namespace BrariVan.Controls.Serialization.GridBox {
    internal class GridBoxMediator : IControlLayoutMediator {

        public void GetLayout(DependencyObject instance, ISerializableLayout layout) {
            Guard.ArgumentIsNotNull(instance, "instance");
            Guard.ArgumentIsNotNull(layout, "layout");

            var columnMediator = new GridBoxColumnMediator();

            var gridBox = (BrariVan.Controls.GridBox.GridBox)instance;
            var gridBoxLayout = (GridBoxLayout)layout;

            // Reset clears any earlier column layouts, so repeated captures into the same object
            // do not accumulate.
            gridBoxLayout.Reset();
            gridBoxLayout.HorizontalOffset = gridBox.HorizontalViewportOffset;
            
            foreach (var column in gridBox.Columns) {
                var gridBoxColumnLayout = new GridBoxColumnLayout();
                columnMediator.GetLayout(column, gridBoxColumnLayout);
                gridBoxLayout.ColumnLayouts.Add(gridBoxColumnLayout);
            }
        }

        public void SetLayout(ISerializableLayout layout, DependencyObject instance) {
            Guard.ArgumentIsNotNull(instance, "instance");
            Guard.ArgumentIsNotNull(layout, "layout");

            var gridBox = (BrariVan.Controls.GridBox.GridBox)instance;
            var gridBoxLayout = (GridBoxLayout)layout;

            gridBox.BeginLayoutRestore();

            var columnMediator = new GridBoxColumnMediator();

            // Saved layouts are sorted by DisplayIndex, and matching columns get consecutive
            // indexes from 0. This closes gaps and skips layouts whose column no longer exists.
            // For example, with saved indexes 0, 2 and 5, where the column saved at 2 is gone, the
            // other two get 0 and 1.
            var columnLayoutsOrdered = gridBoxLayout.ColumnLayouts.OrderBy(cl => cl.DisplayIndex);
            int currentDisplayIndex = 0;
        
            foreach (var gridBoxColumnLayout in columnLayoutsOrdered) {
                var gridBoxColumn = GetColumnForKey(gridBox, gridBoxColumnLayout.ColumnId);
                if (gridBoxColumn == null) {
                    continue;
                }
                gridBoxColumn.DisplayIndex = currentDisplayIndex++;
                columnMediator.SetLayout(gridBoxColumnLayout, gridBoxColumn);            
            }
            
            gridBox.HorizontalViewportOffset = gridBoxLayout.HorizontalOffset;

            gridBox.EndLayoutRestore();
        }

        private DataGridColumn GetColumnForKey(BrariVan.Controls.GridBox.GridBox gridBox, string columnKey) {
            if (string.IsNullOrEmpty(columnKey)) {
                return null;
            }

            // A null or empty key matches nothing, so such layouts are skipped. SingleOrDefault
            // throws if two columns share the same key.
            return gridBox.Columns.SingleOrDefault(c => (string)c.GetValue(GridBoxColumn.ColumnKeyProperty) == columnKey);
        }
    }
}
