/*
 * Evaluates an arbitrary WPF binding against a source object by applying it to a hidden element
 * and reading the bound property back after swapping that element's DataContext.
 */
using System.Windows;
using System.Windows.Data;

using BrariVan.Common;

namespace BrariVan.Controls.GridBox.Evaluators
{
    internal class BindingValueEvaluator : IValueEvaluator
    {
        private readonly BindingOwner _bindingOwner;


        public BindingValueEvaluator(BindingBase binding)
        {
            Guard.ArgumentIsNotNull(binding, nameof(binding));

            _bindingOwner = new BindingOwner();
            // The binding is attached once here, and each Evaluate only changes the data context
            // it resolves against.
            BindingOperations.SetBinding(_bindingOwner, BindingOwner.BoundValueProperty, binding);
        }

        public object Evaluate(object source)
        {
            // Changing DataContext makes the binding resolve again, so BoundValue read next
            // reflects this source.
            _bindingOwner.DataContext = source;

            return _bindingOwner.BoundValue;
        }

        private sealed class BindingOwner : FrameworkElement
        {
            public static readonly DependencyProperty BoundValueProperty;


            static BindingOwner()
            {
                BoundValueProperty = DependencyProperty.Register(nameof(BoundValue), typeof(object), typeof(BindingOwner), new PropertyMetadata(null));
                // The DataContext default becomes a fresh object instead of null.
                DataContextProperty.OverrideMetadata(typeof(BindingOwner), new FrameworkPropertyMetadata(new object()));
            }


            public object BoundValue
            {
                get { return GetValue(BoundValueProperty); }
                set { SetValue(BoundValueProperty, value); }
            }
        }
    }
}
