/*
 * Attached IsMouseOver flag for DataGrid cells that copies each change onto the cell's column
 * through DataGridColumnBehavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace BrariVan.Controls.Behaviors
{
    public static class DataGridCellBehavior
    {

        public static readonly DependencyProperty IsMouseOverProperty =
            DependencyProperty.RegisterAttached(
                "IsMouseOver",
                typeof(bool),
                typeof(DataGridCellBehavior),
                new PropertyMetadata(false, OnIsMouseOverChanged));

        public static bool GetIsMouseOver(DataGridCell element)
        {
            return (bool)element.GetValue(IsMouseOverProperty);
        }

        public static void SetIsMouseOver(DataGridCell element, bool value)
        {
            element.SetValue(IsMouseOverProperty, value);
        }

        private static void OnIsMouseOverChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Elements other than DataGridCell are ignored. The callback runs only when the value
            // changes, so setting false on a fresh cell does nothing.
            if (d is DataGridCell cell)
            {
                DataGridColumnBehavior.SetIsMouseOver(cell.Column, (bool)e.NewValue);
            }
        }
    }
}
