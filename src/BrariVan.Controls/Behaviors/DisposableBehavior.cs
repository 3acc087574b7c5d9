/*
 * Disposes an element, and optionally its data context, once the element is unloaded for good.
 * Unloaded is watched from attach, and so is DataContextChanged when data contexts are disposed; a
 * data context that gets replaced is disposed right away. On unload, the element counts as gone
 * when no window is found for it, or when TrackWindowUnload is set and its window is no longer
 * loaded. Then the handlers are removed and disposal runs once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{
    public class DisposableBehavior : Behavior<FrameworkElement> {
        public static readonly DependencyProperty TrackWindowUnloadProperty =
            DependencyProperty.Register("TrackWindowUnload", typeof(bool), typeof(DisposableBehavior), new PropertyMetadata(false));
        private readonly Func<bool> _disposingHandler;
        private readonly bool _disposeDataContext;
        private bool _isDisposed;

        /// <summary>
        /// Resolves to the single-bool constructor, because an overload that needs no default
        /// arguments wins, so no disposing handler is set.
        /// </summary>
        public DisposableBehavior()
            : this(true) {
        }

        public DisposableBehavior(bool disposeDataContext = true, Func<bool> disposingHandler = null) : this(disposeDataContext) {
            _disposingHandler = disposingHandler;
        }

        public DisposableBehavior(bool disposeDataContext) {
            _disposeDataContext = disposeDataContext;
        }

        public bool TrackWindowUnload {
            get { return (bool)GetValue(TrackWindowUnloadProperty); }
            set { SetValue(TrackWindowUnloadProperty, value); }
        }

        protected override void OnAttached() {
            AssociatedObject.Unloaded += AssociatedObjectUnloaded;
            if (_disposeDataContext)
            {
                AssociatedObject.DataContextChanged += ProcessDataContextChange;
            }
        }

        protected override void OnDetaching() {
            Unsubscribe();
        }

        private static void DisposeIfDisposable(object disposable) {
            if (disposable is IDisposable adapted) {
                adapted.Dispose();
            }
        }

        #region Event Handlers

        private void ProcessDataContextChange(object sender, DependencyPropertyChangedEventArgs e) {
            DisposeIfDisposable(e.OldValue);
        }

        private void AssociatedObjectUnloaded(object sender, RoutedEventArgs e) {
            if (_isDisposed) {
                return;
            }

            var window = ViewUtilities.GetWindow(AssociatedObject);
            // With TrackWindowUnload false, an element that is still inside a window is left alone
            // and may load again.
            if (window == null || (TrackWindowUnload && !window.IsLoaded)) {
                _isDisposed = true;
                // A disposing handler that returns false cancels disposal. The handlers are still
                // removed and _isDisposed stays true, so later unloads do nothing.
                if (_disposingHandler != null && !_disposingHandler())
                {
                    Unsubscribe();
                    return;
                }
                Unsubscribe();
                DisposeAssociatedObject();
            }
        }

        private void DisposeAssociatedObject() {
            var dataContext = AssociatedObject.DataContext;
            // The handlers are already removed here, so clearing DataContext does not dispose it a
            // second time through ProcessDataContextChange.
            AssociatedObject.DataContext = null;
            AssociatedObject.Resources = null;

            if (_disposeDataContext) {
                DisposeIfDisposable(dataContext);
            }
            DisposeIfDisposable(AssociatedObject);
        }

        private void Unsubscribe() {
            AssociatedObject.Unloaded -= AssociatedObjectUnloaded;
            AssociatedObject.DataContextChanged -= ProcessDataContextChange;
        }

        #endregion
    }
}
