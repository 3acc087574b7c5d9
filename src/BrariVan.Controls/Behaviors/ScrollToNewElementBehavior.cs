/*
 * Watches an ItemsControl's items and, after each add, brings the element showing the last added
 * item into view. It works only when the control has a ScrollViewer ancestor. Collection events go
 * through an Rx pipeline that is built in OnAttached and disposed in OnDetaching.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{
    /// <summary>
    /// Scrolls a target element into view in response to the CollectionChanged signals (typically created when new items are added to the collection)
    /// </summary>
    public class ScrollToNewElementBehavior : Behavior<ItemsControl>
    {
        private IDisposable _subscription;

        protected override void OnAttached()
        {
            if (!(AssociatedObject.Items is INotifyCollectionChanged notifyCollectionChanged))
            {
                return;
            }

            // The ScrollViewer itself is not kept; BringIntoView reaches it through the visual
            // tree.
            if (!ViewUtilities.TryFindParent<System.Windows.Controls.ScrollViewer>(AssociatedObject, out _))
            {
                return;
            }

            // Disposing this subscription also removes the CollectionChanged handler through the
            // remove lambda.
            _subscription =
                Observable
                    .FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                        i => notifyCollectionChanged.CollectionChanged += i,
                        i => notifyCollectionChanged.CollectionChanged -= i)
                    .Where(changed => changed.EventArgs.Action == NotifyCollectionChangedAction.Add &&
                                      changed.EventArgs.NewItems != null && changed.EventArgs.NewItems.Count > 0)

                    .Select(changed => new { changed, currentObject = changed.EventArgs.NewItems.Cast<object>().Last() })
                    .Select(a => new
                    {
                        a.changed,
                        item =
                            ViewUtilities.FindChildrenOfType<FrameworkElement>(AssociatedObject, e => e.DataContext == a.currentObject)
                                         .FirstOrDefault()
                    })
                    .Where(a => a.item != null)
                    .Select(a => a.item)
                    .Subscribe(CollectionChanged);
        }

        protected override void OnDetaching()
        {
            if (_subscription == null)
            {
                return;
            }

            _subscription.Dispose();
            _subscription = null;
        }

        private static void CollectionChanged(FrameworkElement newElement)
        {
            newElement.BringIntoView();
        }
    }
}
