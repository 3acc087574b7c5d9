using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace BrariVan.Controls.GridBox.LayoutPanel
{
    /// <summary>
    /// A custom implementation of DataGridCellsPresenter that creates GridBoxCells as its
    /// containers.
    /// </summary>
    public class GridBoxCellPresenter : DataGridCellsPresenter
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Makes every cell a GridBoxCell so grid lines are drawn per cell.
            return new GridBoxCell();
        }
    }
}
