/*
 * Removes an item from an items control, preferring its ItemsSource list and falling back to its
 * Items collection.
 */
namespace BrariVan.Controls
{
    using System.Collections;
    using System.Windows;

    internal static class ItemsControlUtilities
    {
        public static void DeleteItem(IEnumerable itemsSource, IList items, object item)
        {
            // Null items and controls with no items are ignored.
            if (item == null || items.Count == 0)
            {
                return;
            }

            // ComboBox is not supporting CollectionView
            var list = itemsSource as IList;
            if (list != null)
            {
                // Fixed-size lists such as arrays are left unchanged instead of being asked to
                // remove.
                if (list.IsFixedSize)
                {
                    return;
                }

                // An item that is not in the list is treated as a container element, and its
                // DataContext is removed instead; the Items branch below follows the same rule.
                if (list.Contains(item))
                {
                    list.Remove(item);
                }
                else
                {
                    // ReSharper disable once PossibleNullReferenceException
                    object dto = ((FrameworkElement)item).DataContext;
                    list.Remove(dto);
                }
            }
            else
            {
                if (items.Contains(item))
                {
                    items.Remove(item);
                }
                else
                {
                    // ReSharper disable once PossibleNullReferenceException
                    object dto = ((FrameworkElement)item).DataContext;
                    items.Remove(dto);
                }
            }
        }
    }
}
