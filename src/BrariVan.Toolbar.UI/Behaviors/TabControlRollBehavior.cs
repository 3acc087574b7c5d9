/*
 * Advances a tab control to the next tab every eight seconds, wrapping from the last tab to the
 * first, and restarts the countdown whenever the user picks a tab. A timer subscription on the
 * given scheduler calls Roll, which moves to the UI thread before reading or changing the
 * selection. _requestedIndex remembers the index the behaviour itself chose, so a SelectionChanged
 * landing on any other index counts as a user choice: the attached SelectionChangedManually flag
 * is set and the timer restarts. The timer runs only while the control is visible and is disposed
 * on detach.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using BrariVan.Toolbar.Foundation;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Toolbar.UI.Behaviors
    {
    public class TabControlRollBehavior : Behavior<TabControl>
        {
        #region fields

        /// <summary>
        /// Attached flag on the TabControl: false just before an automatic roll, true after a
        /// selection the behaviour did not request, so bindings can tell the two apart.
        /// </summary>
        public static readonly DependencyProperty SelectionChangedManuallyProperty = DependencyProperty.RegisterAttached(
            "SelectionChangedManually", typeof(bool), typeof(TabControlRollBehavior), new PropertyMetadata(false));

        private static readonly TimeSpan _rollTime = TimeSpan.FromSeconds(8.0);

        /// <summary>
        /// Supplied by the constructor; the parameterless one uses Scheduler.Default, whose ticks
        /// arrive off the UI thread.
        /// </summary>
        private readonly IScheduler _scheduler;

        /// <summary>
        /// Starts as an empty disposable, so Dispose can be called before any timer has been
        /// subscribed.
        /// </summary>
        private IDisposable _subscription = System.Reactive.Disposables.Disposable.Empty;
        /// <summary>
        /// Index last chosen by Roll or by TryMakeSelectedIndexConsistent; any selection that
        /// differs from it is counted as manual.
        /// </summary>
        private Int32 _requestedIndex;

        #endregion

        #region constructor

        public TabControlRollBehavior () : this(Scheduler.Default) { }

        public TabControlRollBehavior (IScheduler scheduler)
            {
            _scheduler = scheduler;
            }

        #endregion

        public static void SetSelectionChangedManually (DependencyObject element, Boolean value) { element.SetValue(SelectionChangedManuallyProperty, value); }

        public static Boolean GetSelectionChangedManually (DependencyObject element) { return (Boolean)element.GetValue(SelectionChangedManuallyProperty); }

        protected override void OnAttached ()
            {
            Resubscribe();

            AssociatedObject.SelectionChanged += OnSelectionChanged;
            AssociatedObject.IsVisibleChanged += OnIsVisibleChanged;
            AssociatedObject.ItemContainerGenerator.ItemsChanged += OnItemsChanged;
            }

        protected override void OnDetaching ()
            {
            AssociatedObject.SelectionChanged -= OnSelectionChanged;
            AssociatedObject.IsVisibleChanged -= OnIsVisibleChanged;
            AssociatedObject.ItemContainerGenerator.ItemsChanged -= OnItemsChanged;

            _subscription.Dispose();
            }

        private void OnIsVisibleChanged (Object sender, DependencyPropertyChangedEventArgs e)
            {
            // Becoming visible starts a fresh full interval; becoming hidden stops the timer, so
            // hidden tabs are not rolled.
            if ((Boolean)e.NewValue)
                {
                Resubscribe();
                }
            else
                {
                _subscription.Dispose();
                }
            }

        private void OnSelectionChanged (Object sender, SelectionChangedEventArgs e)
            {
            // A restored selection raises SelectionChanged again through its own assignment, so
            // this event needs no further handling.
            if (TryMakeSelectedIndexConsistent())
                {
                return;
                }

            // Example: Roll sets _requestedIndex to 2 and selects tab 2, so the resulting event
            // matches and is ignored; if the user then clicks tab 0, 0 differs from 2, the flag is
            // set and the eight-second wait starts over.
            if (_requestedIndex != AssociatedObject.SelectedIndex)
                {
                SetSelectionChangedManually(AssociatedObject, true);
                Resubscribe();
                }
            }

        private void OnItemsChanged (Object sender, ItemsChangedEventArgs e) { TryMakeSelectedIndexConsistent(); }

        private void Resubscribe ()
            {
            // The previous timer is disposed before the new one is created, so this method leaves
            // at most one timer running.
            _subscription.Dispose();
            _subscription = Observable.Interval(_rollTime, _scheduler).Subscribe(_ => Roll());
            }

        private void Roll ()
            {
            // Timer callbacks arrive on the scheduler's thread, so the work is queued to the
            // dispatcher owning the behaviour before touching the control.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (AssociatedObject.Items.Count == 0)
                    {
                    return;
                    }

                // Example: with 4 tabs, SelectedIndex 3 wraps to 0 and SelectedIndex 1 moves to 2;
                // with no selection (-1) the result is 0.
                _requestedIndex = AssociatedObject.SelectedIndex == AssociatedObject.Items.Count - 1 ? 0 : AssociatedObject.SelectedIndex + 1;

                // Cleared before the assignment, so handlers run by that assignment already see
                // false.
                SetSelectionChangedManually(AssociatedObject, false);
                AssociatedObject.SelectedIndex = _requestedIndex;
            }));
            }

        private Boolean TryMakeSelectedIndexConsistent ()
            {
            // Covers removal of the selected tab and items appearing in a control with no
            // selection: tab 0 is selected and the timer restarts.
            if (AssociatedObject.SelectedItem == null && AssociatedObject.HasItems)
                {
                AssociatedObject.SelectedIndex = _requestedIndex = 0;
                Resubscribe();

                return true;
                }

            return false;
            }
        }
    }
