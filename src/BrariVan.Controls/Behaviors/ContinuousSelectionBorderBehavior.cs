/*
 * Draws one continuous glow around each run of adjacent selected rows in a DataGrid whose rows are
 * laid out by the attached panel. On attach it finds the enclosing DataGrid and ScrollViewer. It
 * then redraws after every layout pass of the ScrollViewer and on selection changes. Each redraw
 * sets a named chrome's glow thickness and margin for every selected row, using the panel's
 * vertical offset as the index of the first visible row.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using BrariVan.Common;
using BrariVan.Controls.Decorators;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{
    public sealed class ContinuousSelectionBorderBehavior : Behavior<Panel>
    {
        private DataGrid _gridView;
        private IScrollInfo _scrollInfo;
        private System.Windows.Controls.ScrollViewer _scrollViewer;

        protected override void OnAttached()
        {
            base.OnAttached();
            // The panel must implement IScrollInfo: it is cast to it below, and its offset is read
            // on every redraw.
            Guard.OfType<IScrollInfo>(AssociatedObject);
            if (!ViewUtilities.TryFindParent(AssociatedObject, out _gridView))
                throw new System.ApplicationException("ContinuousSelectionBorderBehavior not attached to a child of DataGrid");
            if (!ViewUtilities.TryFindParent(AssociatedObject, out _scrollViewer))
                throw new System.ApplicationException("ContinuousSelectionBorderBehavior not attached to a child of ScrollViewer");
            _gridView.SelectionChanged += GridViewSelectionChanged;
            _scrollInfo = (IScrollInfo) AssociatedObject;
            _scrollViewer.LayoutUpdated += AssociatedObjectMeasured;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            _gridView.SelectionChanged -= GridViewSelectionChanged;
            _scrollViewer.LayoutUpdated -= AssociatedObjectMeasured;
        }

        /// <summary>
        /// Example with a glow top of 2: the first visible row gets margin (0,2,0,0), a lower row
        /// gets (0,-1,0,0), and a row above it gets a bottom margin equal to the glow's bottom.
        /// </summary>
        private static Thickness GetRowMargin(DataGridRow row, int firstVisibleRowIndex, Thickness thickness)
        {
            if (row.GetIndex() < firstVisibleRowIndex)
                return new Thickness(0, 0, thickness.Bottom, 0);
            if (row.GetIndex() == firstVisibleRowIndex)
                return new Thickness(0, thickness.Top, 0, 0);
            return new Thickness(0, -1, 0, 0);
        }

        private void AssociatedObjectMeasured(object sender, global::System.EventArgs e)
        {
            UpdateRowBorders();
        }

        private void GridViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skipped while the measure is invalid; the LayoutUpdated handler picks up the change
            // on the next pass.
            if (AssociatedObject.IsMeasureValid)
                UpdateRowBorders();
        }

        private void UpdateRowBorders()
        {
            // Only realized rows are children of the panel, and Cast throws if a child is not a
            // DataGridRow. Sorting by item index lets array neighbours be compared for adjacency.
            var selectedOrderedRows = AssociatedObject.Children.Cast<DataGridRow>().Where(x => x.IsSelected).OrderBy(r => r.GetIndex()).ToArray();
            for (var index = 0; index < selectedOrderedRows.Length; index++)
            {
                var row = selectedOrderedRows[index];
                var chrome = ViewUtilities.FindChildrenInVisualTree<UIElementChrome>(row, b => b.Name == "DGR_SelectedBorder").SingleOrDefault();
                // A selected row without the named chrome ends the whole pass, and later rows are
                // left untouched.
                if (chrome == null)
                    return;
                var rowIndex = row.GetIndex();
                // With CanContentScroll on, the offset counts items, so an offset of 5.0 means row
                // 5 is at the top.
                var firstVisibleRowIndex = (int) _scrollInfo.VerticalOffset;
                // A selected row scrolled above the viewport clears its glow and is skipped; the
                // pass goes on with the remaining rows.
                if (rowIndex < firstVisibleRowIndex)
                {
                    chrome.OuterGlowThickness = default(Thickness);
                    continue;
                }
                var outerGlowThickness = new Thickness(2.0);
                DataGridRow previousRow = index > 0 ? selectedOrderedRows[index - 1] : null;
                DataGridRow nextRow = index < (selectedOrderedRows.Length - 1) ? selectedOrderedRows[index + 1] : null;
                // Selecting rows 3, 4 and 5 gives row 3 a top glow of 2 and a bottom of 0, row 4 a
                // top and bottom of 0, and row 5 a top of 0 and a bottom of 2, so the three rows
                // read as one box. Rows 3 and 5 selected alone each keep all four sides.
                if (previousRow != null && previousRow.GetIndex() == row.GetIndex() - 1)
                    outerGlowThickness.Top = 0;
                if (nextRow != null && nextRow.GetIndex() == row.GetIndex() + 1)
                    outerGlowThickness.Bottom = 0;
                chrome.OuterGlowThickness = outerGlowThickness;
                Guard.IsTrue(System.Windows.Controls.ScrollViewer.GetCanContentScroll(_gridView), () =>
                                                                              {
                                                                                  return "CanContentScroll must be enabled";
                                                                              });
                chrome.Margin = GetRowMargin(row, firstVisibleRowIndex, outerGlowThickness);
            }
        }
    }
}
