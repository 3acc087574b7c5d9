/*
 * Picks a data template by looking up DataTemplateKey resources for the item's own type and then
 * for each interface it implements, so templates can be defined per interface.
 */
namespace BrariVan.Controls
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    public sealed class InterfaceTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var element = container as FrameworkElement;
            if (item == null || element == null)
            {
                return base.SelectTemplate(item, container);
            }

            var itemType = item.GetType();

            // Base classes are not tried, and the first key that resolves to a DataTemplate wins.
            // GetInterfaces returns no guaranteed order, so an item matching templates on two
            // interfaces may get either one.
            var templateSelected = new[] { itemType }.Concat(itemType.GetInterfaces())
                .Select(t => new DataTemplateKey(t)).Select(element.TryFindResource).OfType<DataTemplate>()
                .FirstOrDefault();

            return templateSelected ?? base.SelectTemplate(item, container);
        }
    }
}
