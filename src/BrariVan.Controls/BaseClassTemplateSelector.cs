/*
 * Picks a DataTemplate by looking up implicit templates keyed first on the item's runtime type and
 * then on each base type up to object. It returns the first resource found. With no match, a null
 * item or a container that is not a FrameworkElement, it defers to the base selector, which
 * returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BrariVan.Controls
{
    public sealed class BaseClassTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var element = container as FrameworkElement;
            if(item == null || element == null)
            {
                return base.SelectTemplate(item, container);
            }

            // For an item of type Derived that inherits from Base, the keys are tried in the order
            // Derived, Base, object; interfaces are never consulted.
            return GetInheritanceHierarchy(item.GetType())
                             .Select(t => new DataTemplateKey(t))
                             .Select(element.TryFindResource)
                             .OfType<DataTemplate>()
                             .FirstOrDefault()
                   ?? base.SelectTemplate(item, container);
        }

        private static IEnumerable<Type> GetInheritanceHierarchy(Type type)
        {
            for(var current = type; current != null; current = current.BaseType)
            {
                yield return current;
            }
        }
    }
}
