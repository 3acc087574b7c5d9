/*
 * Copies Validation.HasError of the attached element into the bindable HasValidationErrors
 * whenever a change notifier created on attach reports a change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{
    /// <summary>
    /// Monitors an element for validation errors and exposes them in an easier to work with property.
    /// </summary>
    public class HasErrorsBehaviour : Behavior<UIElement>
    {
        public static readonly DependencyProperty HasValidationErrorsProperty =
            DependencyProperty.Register("HasValidationErrors", typeof(bool), typeof(HasErrorsBehaviour));

        /// <summary>
        /// Kept in a field so the notifier stays reachable; with the default isWeakReference, the
        /// element does not hold it.
        /// </summary>
        private DependencyPropertyChangeNotifier _notify;

        public bool HasValidationErrors {
            get { return (bool)GetValue(HasValidationErrorsProperty); }
            set { SetValue(HasValidationErrorsProperty, value); }
        }

        protected override void OnAttached() {
            _notify = new DependencyPropertyChangeNotifier(AssociatedObject, Validation.HasErrorProperty);
            _notify.ValueChanged += HasErrorsChanged;
        }

        private void HasErrorsChanged(object sender, EventArgs e) {
            // The notifier passes empty event args, so the current value is read from the element.
            HasValidationErrors = (bool)AssociatedObject.GetValue(Validation.HasErrorProperty);
        }
    }
}
