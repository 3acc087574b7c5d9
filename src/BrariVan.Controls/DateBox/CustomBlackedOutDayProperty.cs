namespace BrariVan.Controls.DateBox
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Windows;
    using System.Windows.Controls.Primitives;

    using BrariVan.Controls.Behaviors;

    using Microsoft.Xaml.Behaviors;

    /// <summary>
    /// The custom blacked out day property.
    /// </summary>
    public sealed class CustomBlackedOutDayProperty
    {
        #region Public Static Fields

        /// <summary>
        /// The owner property.
        /// </summary>
        public static readonly DependencyProperty OwnerProperty =
            DependencyProperty.RegisterAttached(
                "Owner",
                typeof(DateSelector),
                typeof(CustomBlackedOutDayProperty),
                new PropertyMetadata(null, OwnerDateSelectorChanged));

        /// <summary>
        /// The is custom blacked out day property.
        /// </summary>
        public static readonly DependencyProperty IsCustomBlackedOutDayProperty =
            DependencyProperty.RegisterAttached(
                "IsCustomBlackedOutDay",
                typeof(bool),
                typeof(CustomBlackedOutDayProperty),
                new PropertyMetadata(false, OnIsBlackedOutChanged));

        /// <summary>
        /// The blackout evaluation subscription token property.
        /// </summary>
        private static readonly DependencyProperty BlackoutEvaluationSubscriptionTokenProperty =
            DependencyProperty.RegisterAttached(
                "BlackoutEvaluationSubscriptionToken",
                typeof(IDisposable),
                typeof(CustomBlackedOutDayProperty),
                new PropertyMetadata(null, OnSubscriptionTokenChanged));

        #endregion Public Static Fields

        #region Public Methods and Operators

        /// <summary>
        /// Get is custom blacked out day value.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        /// <returns>
        /// A value indicating whether custom blacked out day.
        /// </returns>
        public static bool GetIsCustomBlackedOutDay(DependencyObject o)
        {
            return (bool)o.GetValue(IsCustomBlackedOutDayProperty);
        }

        /// <summary>
        /// Set is custom blacked out day property value.
        /// </summary>
        /// <param name="o">
        /// The o.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        public static void SetIsCustomBlackedOutDay(DependencyObject o, bool value)
        {
            o.SetValue(IsCustomBlackedOutDayProperty, value);
        }

        /// <summary>
        /// Set <see cref="DateSelector"/> owner property value.
        /// </summary>
        /// <param name="element">
        /// The element.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        public static void SetOwner(DependencyObject element, DateSelector value)
        {
            element.SetValue(OwnerProperty, value);
        }

        /// <summary>
        /// Get <see cref="DateSelector"/> owner property value.
        /// </summary>
        /// <param name="element">
        /// The element.
        /// </param>
        /// <returns>
        /// The <see cref="DateSelector"/>.
        /// </returns>
        public static DateSelector GetOwner(DependencyObject element)
        {
            return (DateSelector)element.GetValue(OwnerProperty);
        }

        /// <summary>
        /// Set blackout evaluation subscription token property value.
        /// </summary>
        /// <param name="element">
        /// The element.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        private static void SetBlackoutEvaluationSubscriptionToken(
            DependencyObject element,
            IDisposable value)
        {
            element.SetValue(BlackoutEvaluationSubscriptionTokenProperty, value);
        }

        /// <summary>
        /// Get blackout evaluation subscription token property value.
        /// </summary>
        /// <param name="element">
        /// The element.
        /// </param>
        /// <returns>
        /// The <see cref="IDisposable"/>.
        /// </returns>
        private static IDisposable GetBlackoutEvaluationSubscriptionToken(DependencyObject element)
        {
            return (IDisposable)element.GetValue(BlackoutEvaluationSubscriptionTokenProperty);
        }

        /// <summary>
        /// Recreate subscription for "IsCustomBlackedOutDay" token value when owner of element is changed.
        /// </summary>
        /// <param name="d">
        /// The d.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private static void OwnerDateSelectorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The owner is expected only on CalendarDayButton; any other target fails the cast.
            var newValue = (DateSelector)e.NewValue;
            var dayButton = (CalendarDayButton)d;
            var dateValueObservable = GetDateValueObservable(dayButton);
            var blackoutDatesObservable = GetBlackoutDatesObservable(newValue);
            // CombineLatest emits only after both sources have produced a value. Both emit
            // immediately on subscribe, so the flag is set right away. It is then recomputed
            // whenever the day's date changes, the blackout list is replaced, or a list that
            // raises CollectionChanged is edited. A null list or a non-date DataContext gives
            // false.
            var token =
                dateValueObservable.CombineLatest(
                    blackoutDatesObservable,
                    (date, collection) =>
                    collection != null && date.HasValue && collection.Contains(UtcTime.AssumeUtc(date.Value)))
                    .Subscribe(
                        (isBlackedOut) =>
                            {
                                // Writing the attached flag runs OnIsBlackedOutChanged, which adds
                                // or removes the click-blocking behavior.
                                SetIsCustomBlackedOutDay(dayButton, isBlackedOut);
                            });

            // Storing the token disposes the previous subscription through
            // OnSubscriptionTokenChanged. Without this, setting a new owner would leave the old
            // subscription writing the flag as well.
            SetBlackoutEvaluationSubscriptionToken(dayButton, token);
        }

        /// <summary>
        /// Dispose previous token when current one is assigned.
        /// </summary>
        /// <param name="d">
        /// The d.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private static void OnSubscriptionTokenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The old value is null on the first assignment to an element.
            var oldToken = (IDisposable)e.OldValue;
            if (oldToken != null)
            {
                oldToken.Dispose();
            }
        }

        /// <summary>
        /// Attach swallow event behaviors when new value is true.
        /// </summary>
        /// <param name="d">
        /// The d.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private static void OnIsBlackedOutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only day buttons get the behavior; on other elements the flag is stored but has no
            // effect.
            if (d is CalendarDayButton)
            {
                var behaviors = Interaction.GetBehaviors(d);
                // The preview event tunnels before the button's own mouse handling, so a behavior
                // on it sees the press first.
                var ev = UIElement.PreviewMouseDownEvent;
                if ((bool)e.NewValue)
                {
                    // This callback runs only when the value actually changes, so adds and removes
                    // alternate. Setting true repeatedly does not stack behaviors.
                    AddBehavior(ev, behaviors);
                }
                else
                {
                    RemoveBehavior(ev, behaviors);
                }
            }
        }

        /// <summary>
        /// Add behavior swallowing selected event to the set of behaviors.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        /// <param name="behaviors">
        /// The behaviors.
        /// </param>
        private static void AddBehavior(RoutedEvent e, BehaviorCollection behaviors)
        {
            behaviors.Add(new SwallowEventBehavior { Event = e });
        }

        /// <summary>
        /// Remove behavior swallowing selected event from the set of behaviors.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        /// <param name="behaviors">
        /// The behaviors.
        /// </param>
        private static void RemoveBehavior(RoutedEvent e, BehaviorCollection behaviors)
        {
            // Only the first behavior registered for this event is removed. Other behaviors stay,
            // and having no match does nothing.
            var targetBehavior =
                behaviors.OfType<SwallowEventBehavior>().FirstOrDefault(b => b.Event == e);
            if (targetBehavior != null)
            {
                behaviors.Remove(targetBehavior);
            }
        }

        /// <summary>
        /// The get date value observable.
        /// </summary>
        /// <param name="dayButton">
        /// The day button.
        /// </param>
        /// <returns>
        /// The <see cref="IObservable{T}"/>.
        /// </returns>
        private static IObservable<DateTime?> GetDateValueObservable(CalendarDayButton dayButton)
        {
            // The current DataContext is emitted first so the date is known before any change. A
            // DataContext that is not a DateTime becomes null. The event handler is attached per
            // subscription and detached when that subscription is disposed.
            return Observable.FromEvent<DependencyPropertyChangedEventHandler, DependencyPropertyChangedEventArgs>(
                handlerAction =>
                (s, args) => handlerAction(args),
                                              h => dayButton.DataContextChanged += h,
                                              h => dayButton.DataContextChanged -= h).Select(x =>
                                                         x.NewValue as DateTime?).StartWith(
                                                             dayButton.DataContext as DateTime?);
        }

        /// <summary>
        /// The get blackout dates observable.
        /// </summary>
        /// <param name="dateSelector">
        /// The date selector.
        /// </param>
        /// <returns>
        /// The <see cref="IObservable{T}"/>.
        /// </returns>
        private static IObservable<IEnumerable<UtcTime>> GetBlackoutDatesObservable(DateSelector dateSelector)
        {
            var owner = dateSelector;
            return Observable.Create<IEnumerable<UtcTime>>(
                observer =>
                    {
                        // Emits the owner's BlackoutDates each time the watched property changes.
                        // The handler is removed when the subscription is disposed.
                        var dependencyNotifier = new DependencyPropertyChangeNotifier(
                            owner,
                            DateBox.BlackoutDatesProperty,
                            true);
                        EventHandler handler = (a, b) => observer.OnNext(owner.BlackoutDates);
                        dependencyNotifier.ValueChanged += handler;
                        // The current list is pushed at once so CombineLatest does not wait for
                        // the first change.
                        observer.OnNext(owner.BlackoutDates);
                        return System.Reactive.Disposables.Disposable.Create(
                            () => dependencyNotifier.ValueChanged -= handler);
                    }).Select(
                        x =>
                            {
                                // A list that raises CollectionChanged re-emits the same instance
                                // on every edit, so Contains runs again on the changed contents.
                                // Other lists emit only when the property is replaced. Switch
                                // drops the previous list's events once a new list arrives.
                                var collectionChangedNotifier = x as INotifyCollectionChanged;
                                return collectionChangedNotifier == null
                                           ? Observable.Return(x)
                                           : Observable.FromEventPattern
                                                 <NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs
                                                     >(
                                                         h => collectionChangedNotifier.CollectionChanged += h,
                                                         h => collectionChangedNotifier.CollectionChanged -= h).Select(
                                                             _ => x).StartWith(x);
                            }).Switch();
        }

        #endregion Methods
    }
}
