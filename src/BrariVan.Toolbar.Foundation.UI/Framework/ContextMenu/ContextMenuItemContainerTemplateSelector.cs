/*
 * Chooses each menu item's container template by looking up a DataTemplate keyed on the item's
 * runtime type; FindResource throws when no such template is found.
 */
using System.Windows;
using System.Windows.Controls;

namespace BrariVan.Toolbar.Foundation.UI.Framework.ContextMenu
{
    public class ContextMenuItemContainerTemplateSelector : ItemContainerTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, ItemsControl parentItemsControl)
        {
            var key = new DataTemplateKey(item.GetType());

            return (DataTemplate)parentItemsControl.FindResource(key);
        }
    }
}
