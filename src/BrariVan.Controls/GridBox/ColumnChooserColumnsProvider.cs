/*
 * Converts a column headers presenter into an array of the enclosing GridBox's columns that the
 * column chooser may list, leaving out frozen columns and columns marked hidden in the chooser.
 * When the presenter has no GridBox ancestor, a shared empty array is returned. Only one-way
 * conversion is supported.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace BrariVan.Controls.GridBox
{
    [ValueConversion(typeof(DataGridColumnHeadersPresenter), typeof(DataGridColumn[]))]
    public class ColumnChooserColumnsProvider : IValueConverter
    {
        private static readonly DataGridColumn[] EmptyColumnsCollection = new DataGridColumn[0];

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a DataGridColumnHeadersPresenter, otherwise the cast throws.
            if (ViewUtilities.TryFindParent<GridBox>((DataGridColumnHeadersPresenter)value, out var grid))
            {
                return grid.Columns.Where(IsColumnVisibleInColumnChooser).ToArray();
            }

            return EmptyColumnsCollection;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private static bool IsColumnVisibleInColumnChooser(DataGridColumn c)
        {
            return !c.IsFrozen && !GridBoxColumn.GetIsHiddenInColumnChooser(c);
        }
    }
}
