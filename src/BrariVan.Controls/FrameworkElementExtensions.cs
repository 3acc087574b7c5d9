/*
 * Extension helpers for dependency objects: a check for whether a property still holds a default
 * or default-style value, plus shared change subscriptions. Each element keeps, in a private
 * attached property, a dictionary with one DependencyPropertyChangeNotifier per watched property.
 * Handlers attach to that shared notifier, and the entry is dropped once the notifier reports it
 * is no longer active after a handler leaves. ObserveDependencyPropertyChanges wraps the same
 * mechanism as an observable whose subscription lifetime matches the handler's.
 */
namespace BrariVan.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Windows;

    using BrariVan.Common;
    using BrariVan.Controls.Behaviors;

    public static class FrameworkElementExtensions
    {
        /// <summary>
        /// Only the base value source is examined. A value that is merely animated or coerced
        /// therefore still counts as default when its base comes from the default, the default
        /// style or a default-style trigger. Local values, styles, templates and inheritance count
        /// as non-default.
        /// </summary>
        public static bool IsDefaultValue(this DependencyObject dependencyObject, DependencyProperty property)
        {
            Guard.ArgumentIsNotNull(dependencyObject, "dependencyObject");
            Guard.ArgumentIsNotNull(property, "property");

            ValueSource source = DependencyPropertyHelper.GetValueSource(dependencyObject, property);
            return source.BaseValueSource == BaseValueSource.Default ||
                   source.BaseValueSource == BaseValueSource.DefaultStyle || source.BaseValueSource == BaseValueSource.DefaultStyleTrigger;
        }

        private static void SetChangeNotifierDictionary(DependencyObject element,
            Dictionary<DependencyProperty, DependencyPropertyChangeNotifier> value)
        {
            element.SetValue(ChangeNotifierDictionaryProperty, value);
        }

        private static Dictionary<DependencyProperty, DependencyPropertyChangeNotifier> GetChangeNotifierDictionary(DependencyObject element)
        {
            return (Dictionary<DependencyProperty, DependencyPropertyChangeNotifier>)element.GetValue(ChangeNotifierDictionaryProperty);
        }

        /// <summary>
        /// Registered with DependencyObject as owner so it can be stored on any element; the
        /// dictionary is created on first use by AddPropertyChangedHandler, one per element.
        /// </summary>
        private static readonly DependencyProperty ChangeNotifierDictionaryProperty =
    DependencyProperty.RegisterAttached("ChangeNotifierDictionary",
    typeof(Dictionary<DependencyProperty, DependencyPropertyChangeNotifier>),
    typeof(DependencyObject));

        /// <summary>
        /// Several handlers for one property share a single notifier. Disposing the result
        /// unsubscribes the handler and removes the notifier from the dictionary when it reports
        /// inactive. Adding the same handler twice subscribes it twice and needs two disposals.
        /// </summary>
        public static IDisposable AddPropertyChangedHandler(this DependencyObject element, DependencyProperty property, System.EventHandler handler)
        {
            var notifiers = GetChangeNotifierDictionary(element);
            if (notifiers == null)
            {
                notifiers = new Dictionary<DependencyProperty, DependencyPropertyChangeNotifier>();
                SetChangeNotifierDictionary(element, notifiers);
            }

            DependencyPropertyChangeNotifier propertyTracker;
            if (!notifiers.TryGetValue(property, out propertyTracker))
            {
                propertyTracker = new DependencyPropertyChangeNotifier(element, property, true);
                notifiers.Add(property, propertyTracker);
            }

            propertyTracker.ValueChanged += handler;

            return Disposable.Create(() =>
            {
                propertyTracker.ValueChanged -= handler;
                if (!propertyTracker.IsActive())
                {
                    notifiers.Remove(property);
                }
            });
        }

        /// <summary>
        /// Returns quietly when no dictionary or no notifier exists for the property; otherwise it
        /// removes one subscription of the handler with the same cleanup as disposing the token
        /// from AddPropertyChangedHandler.
        /// </summary>
        public static void RemovePropertyChangedHandler(this DependencyObject element, DependencyProperty property, System.EventHandler handler)
        {
            var maybeNotifiers = GetChangeNotifierDictionary(element);
            if (maybeNotifiers == null)
            {
                return;
            }

            DependencyPropertyChangeNotifier maybePropertyTracker;
            if (!maybeNotifiers.TryGetValue(property, out maybePropertyTracker))
            {
                return;
            }

            maybePropertyTracker.ValueChanged -= handler;
            if (!maybePropertyTracker.IsActive())
            {
                maybeNotifiers.Remove(property);
            }
        }

        /// <summary>
        /// Each subscription gets its own handler, and disposing the subscription removes it. Every
        /// change emits Nothing.Default, which carries no value, so observers re-read the property
        /// themselves.
        /// </summary>
        public static IObservable<Nothing> ObserveDependencyPropertyChanges(this DependencyObject element, DependencyProperty property)
        {
            return Observable.Create<Nothing>(observer =>
            {
                var handler = new System.EventHandler((s, e) => observer.OnNext(Nothing.Default));
                return element.AddPropertyChangedHandler(property, handler);
            });
        }
    }
}
