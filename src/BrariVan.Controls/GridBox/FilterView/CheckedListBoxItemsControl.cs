/*
 * Items control whose item containers are plain ContentControl instances rather than the default
 * container.
 */
using System.Windows;
using System.Windows.Controls;

namespace BrariVan.Controls.GridBox.FilterView
{
    public class CheckedListBoxItemsControl : ItemsControl
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ContentControl();
        }

    }
}
