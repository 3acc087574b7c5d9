using System.Windows;
using System.Windows.Controls;

namespace BrariVan.Controls.GridBox.LayoutPanel
{
    /// <summary>
    /// Class for displaying a cell with grid lines
    /// </summary>
    public class GridBoxCell : DataGridCell
    {
        /// <summary>
        /// Draws grid lines which are visible on bounds of this cell.
        /// </summary>
        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            var dataGrid = GridBoxColumn.GetGridOwner(Column);
            // Draw the vertical line on the right hand side of this cell.
            if (IsGridLineVisible(dataGrid, isHorizontal:false))
            {
                // Offsetting by half the pen thickness keeps the whole line inside the cell's
                // right edge.
                var x = RenderSize.Width - dataGrid.VerticalGridLinePen.Thickness / 2d;
                drawingContext.DrawLine(dataGrid.VerticalGridLinePen, new Point(x, 0), new Point(x, RenderSize.Height));
            }

            // Draw the horizontal line on the bottom of this cell.
            if (IsGridLineVisible(dataGrid, isHorizontal: true))
            {
                // Half the pen thickness keeps the line inside the bottom edge.
                var y = RenderSize.Height - dataGrid.HorizontalGridLinePen.Thickness / 2d;
                drawingContext.DrawLine(dataGrid.HorizontalGridLinePen, new Point(0, y), new Point(RenderSize.Width, y));
            }
        }

        /// <summary>
        /// No owning grid means no lines are drawn.
        /// </summary>
        private static bool IsGridLineVisible(System.Windows.Controls.DataGrid dataGrid, bool isHorizontal)
        {
            if (dataGrid != null)
            {
                switch (dataGrid.GridLinesVisibility)
                {
                    case DataGridGridLinesVisibility.All:
                        return true;
                    case DataGridGridLinesVisibility.Horizontal:
                        return isHorizontal;
                    case DataGridGridLinesVisibility.None:
                        return false;
                    case DataGridGridLinesVisibility.Vertical:
                        return !isHorizontal;
                }
            }
            return false;
        }
    }
}
