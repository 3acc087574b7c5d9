/*
 * Attaches a list of AdaptedCommandBinding objects to a UIElement and mirrors them into that
 * element's CommandBindings. When the attached value changes, every binding of the old list is
 * removed from the element and every binding of the new list is added. As a FreezableCollection it
 * also owns an inheritable DataContext, which gives its items a data context for their bindings.
 */
using System.Windows;

namespace BrariVan.Controls
{
    public class AdaptedCommandBindingList : FreezableCollection<AdaptedCommandBinding>
    {
        public static readonly DependencyProperty DataContextProperty = FrameworkElement.DataContextProperty.AddOwner(
            typeof (AdaptedCommandBindingList));

        public static readonly DependencyProperty AdaptedCommandBindingsProperty =
            DependencyProperty.RegisterAttached("AdaptedCommandBindings", typeof (AdaptedCommandBindingList),
                typeof (AdaptedCommandBinding),
                new PropertyMetadata(AdaptedCommandBindingsChanged));

        private UIElement _owner;


        public object DataContext
        {
            get => GetValue(DataContextProperty);
            set => SetValue(DataContextProperty, value);
        }


        public static void SetAdaptedCommandBindings(UIElement element, AdaptedCommandBindingList value)
        {
            element.SetValue(AdaptedCommandBindingsProperty, value);
        }

        public static AdaptedCommandBindingList GetAdaptedCommandBindings(UIElement element)
        {
            return (AdaptedCommandBindingList) element.GetValue(AdaptedCommandBindingsProperty);
        }

        /// <summary>
        /// Runs only when the attached value itself is replaced, so later edits to the list are not
        /// copied into element.CommandBindings. The cast requires the target to be a UIElement.
        /// </summary>
        private static void AdaptedCommandBindingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement) d;

            if (e.OldValue != null)
            {
                var oldBindings = (AdaptedCommandBindingList) e.OldValue;

                // item.CommandBinding yields the same lazily created object that was added
                // earlier, so Remove matches it by reference.
                foreach (var item in oldBindings) RemoveCommandBinding(element, item);
                oldBindings._owner = null;
            }

            if (e.NewValue != null)
            {
                var newBindings = (AdaptedCommandBindingList) e.NewValue;

                // Reading item.CommandBinding creates each binding on first use, so every item's
                // Command must already be set when the list is attached.
                foreach (var item in newBindings) AddCommandBinding(element, item);
                newBindings._owner = element;
            }
        }

        private static void AddCommandBinding(UIElement element, AdaptedCommandBinding item)
        {
            element.CommandBindings.Add(item.CommandBinding);
        }

        private static void RemoveCommandBinding(UIElement element, AdaptedCommandBinding item)
        {
            element.CommandBindings.Remove(item.CommandBinding);
        }
    }
}
