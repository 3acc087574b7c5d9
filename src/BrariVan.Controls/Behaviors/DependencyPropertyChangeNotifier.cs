/*
 * Turns changes of a dependency property on a given object into a plain ValueChanged event. A
 * private ValueOwner is one-way bound to the watched property, and its change callback calls the
 * notifier, which raises the event through the RaiseEvent helper with the source. With
 * isWeakReference false, the source also stores the notifier in an attached property, so the
 * notifier stays reachable as long as the source does.
 */
using System;
using System.Windows;
using System.Windows.Data;
using BrariVan.Common;
using GarlaTro.UI.Utility;

namespace BrariVan.Controls.Behaviors
{
    public class DependencyPropertyChangeNotifier {
        private readonly DependencyObject _source;
        private readonly ValueOwner _valueOwner;
        public event EventHandler ValueChanged;

        public DependencyPropertyChangeNotifier(DependencyObject source, DependencyProperty property, bool isWeakReference = true) {
            Guard.ArgumentIsNotNull(source, "source");
            Guard.ArgumentIsNotNull(property, "property");
            _source = source;

            var binding = new Binding {
                Mode = BindingMode.OneWay,
                Source = source,
                Path = new PropertyPath(property)
            };

            _valueOwner = new ValueOwner(this);
            BindingOperations.SetBinding(_valueOwner, ValueOwner.ValueProperty, binding);

            // Register rejects a second property with the same name and owner type. Each instance
            // therefore gets a fresh name built from a Guid written as 32 hex digits. Storing this
            // notifier on the source ties the notifier's lifetime to the source.
            if (!isWeakReference) {
                var dependencyProperty = DependencyProperty
                    .RegisterAttached("AttachedChangeNotifyer{0}".FormatWithArguments(Guid.NewGuid().ToString("N")), typeof(DependencyPropertyChangeNotifier), typeof(DependencyObject));
                source.SetValue(dependencyProperty, this);
            }
        }

        public bool IsActive() {
            return ValueChanged != null;
        }

        #region Event Handlers

        private void RaiseValueChanged() {
            _source.RaiseEvent(ValueChanged, EventArgs.Empty);
        }

        #endregion

        #region Nested Types

        private class ValueOwner : DependencyObject {
            public static readonly DependencyProperty ValueProperty =
                DependencyProperty.Register("Value", typeof (object), typeof (ValueOwner), new PropertyMetadata(null, ValueChanged));

            private readonly DependencyPropertyChangeNotifier _owner;

            public ValueOwner(DependencyPropertyChangeNotifier owner) {
                _owner = owner;
            }

            private static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
                ((ValueOwner)d)._owner.RaiseValueChanged();
            }
        }

        #endregion
    }
}
