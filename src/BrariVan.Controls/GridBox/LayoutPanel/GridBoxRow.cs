/*
 * A data grid row that, on a double click, runs up to two commands: first the one attached to the
 * row itself with its attached parameter, then the owning grid's row double-click command with no
 * parameter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BrariVan.Controls.GridBox.LayoutPanel
{
    /// <summary>
    /// Class which handles double clicks on mutable rows and changed layout from those rows.
    /// </summary>
    internal sealed class GridBoxRow : DataGridRow
    {
        public static readonly object EmptyDataItem = new object();

        private readonly DataGrid _owner;

        public GridBoxRow(GridBox owner)
        {
            _owner = owner;
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            RaiseCommand(this, GridBoxRowExtensions.RowDoubleClickCommandProperty,
                GridBoxRowExtensions.RowDoubleClickCommandParameterProperty);
            // Passing null as the parameter property makes the grid's command receive a null
            // parameter.
            RaiseCommand(_owner, GridBox.RowDoubleClickCommandProperty, null);
        }

        private void RaiseCommand(DependencyObject target, DependencyProperty commandProperty,
            DependencyProperty commandParameterProperty)
        {
            var command = (ICommand) target.GetValue(commandProperty);
            // An unset command property yields null, so nothing runs; a command is executed only
            // when CanExecute accepts the parameter.
            if (command != null)
            {
                var parameter = commandParameterProperty != null ? target.GetValue(commandParameterProperty) : null;
                if (command.CanExecute(parameter))
                {
                    command.Execute(parameter);
                }
            }
        }
    }
}
