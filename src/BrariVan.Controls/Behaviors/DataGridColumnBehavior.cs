/*
 * Defines an attached boolean IsMouseOver flag for DataGrid columns, false by default, read and
 * written through the static getter and setter; nothing in this class sets it by itself.
 */
using System.Windows;
using System.Windows.Controls;

namespace BrariVan.Controls.Behaviors
{
    public static class DataGridColumnBehavior
    {
        public static readonly DependencyProperty IsMouseOverProperty =
            DependencyProperty.RegisterAttached("IsMouseOver", typeof(bool),
            typeof(DataGridColumnBehavior), new PropertyMetadata(false));

        public static bool GetIsMouseOver(DataGridColumn element)
        {
            return (bool)element.GetValue(IsMouseOverProperty);
        }

        public static void SetIsMouseOver(DataGridColumn element, bool value)
        {
            element.SetValue(IsMouseOverProperty, value);
        }
    }
}
