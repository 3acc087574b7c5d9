/*
 * Turns a BindingList<T> into a stream of AbstractListChangeEvent<T> values by translating each
 * ListChanged notification into an insert, remove, replace, move or reset change. By the time
 * BindingList raises an event it already holds the new state, so old items are read from _copy, a
 * shadow list built at construction. _copy is kept in step by feeding this adapter's own events to
 * the list that ToAbstractList builds over it. One published ListChanged source is shared by five
 * published per-kind streams, and Subscribe merges them for each observer. While a reset is being
 * processed, the list's own notifications are switched off and are restored afterwards.
 */
using System;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Threading;
using BrariVan.Common;

namespace BrariVan.Controls.GridBox
{
    internal class BindingListAbstractListAdapter<T> : ListAbstractListAdapter<T>
    {
        private readonly BindingList<T> _list;
        /// <summary>
        /// Holds the list as it was before the latest notification, so removed, replaced and moved
        /// items can still be looked up by their old index.
        /// </summary>
        private readonly System.Collections.Generic.List<T> _copy = new System.Collections.Generic.List<T>();
        /// <summary>
        /// Each of these five streams carries one kind of change. Publish makes every projection
        /// run once per event, however many observers are attached.
        /// </summary>
        private readonly System.Reactive.Subjects.IConnectableObservable<AbstractListChangeEvent<T>> _newItems;
        private readonly System.Reactive.Subjects.IConnectableObservable<AbstractListChangeEvent<T>> _removeItems;
        private readonly System.Reactive.Subjects.IConnectableObservable<AbstractListChangeEvent<T>> _replaceItems;
        private readonly System.Reactive.Subjects.IConnectableObservable<AbstractListChangeEvent<T>> _moveItems;
        private readonly System.Reactive.Subjects.IConnectableObservable<AbstractListChangeEvent<T>> _resetItems;
        private readonly IDisposable _subscription;

        public BindingListAbstractListAdapter(BindingList<T> list, Dispatcher uiDispatcher)
            : base(list, uiDispatcher)
        {
            Guard.ArgumentIsNotNull(list, nameof(list), null);

            _list = list;
            // Seeds the shadow copy with the current contents so that indexes in the first
            // notification line up with it.
            foreach (var item in list)
            {
                _copy.Add(item);
            }

            var subscription = new CompositeDisposable();
            // A single ListChanged handler is attached when this is connected, and it is detached
            // when the connection is disposed.
            var listChangedEvent =
                Observable.Publish(
                    Observable.Select(
                        Observable.FromEventPattern<ListChangedEventHandler, ListChangedEventArgs>(i => list.ListChanged += i,
                            i => list.ListChanged -= i), i => i.EventArgs));
            this._newItems =
                Observable.Publish(
                    Observable.Select(
                        Observable.Where(listChangedEvent, e => e.ListChangedType == ListChangedType.ItemAdded),
                        e =>
                        new AbstractListChangeEvent<T>(
                            new[] { AbstractListChangeItem<T>.CreateInsertEvent(e.NewIndex, _list[e.NewIndex]) })));
            // For ItemDeleted, NewIndex is the index the item had, so the removed item is read
            // from _copy. The list no longer has it.
            this._removeItems =
                Observable.Publish(
                    Observable.Select(
                         Observable.Where(listChangedEvent, e => e.ListChangedType == ListChangedType.ItemDeleted),
                         e =>
                         new AbstractListChangeEvent<T>(
                             new[] { AbstractListChangeItem<T>.CreateRemoveEvent(e.NewIndex, _copy[e.NewIndex]) })));
            // Only whole-item replacement passes this filter. Per-property notifications, which
            // carry a PropertyDescriptor, are dropped.
            this._replaceItems =
                Observable.Publish(
                    Observable.Select(
                         Observable.Where(listChangedEvent, e => e.ListChangedType == ListChangedType.ItemChanged && e.PropertyDescriptor == null),
                         e =>
                         new AbstractListChangeEvent<T>(
                             new[] { AbstractListChangeItem<T>.CreateReplaceEvent(e.NewIndex, _copy[e.NewIndex], e.NewIndex, _list[e.NewIndex]) })));
            // The old item is taken from the shadow copy at OldIndex, and the new one from the
            // live list at NewIndex.
            this._moveItems =
                Observable.Publish(
                    Observable.Select(
                         Observable.Where(listChangedEvent, e => e.ListChangedType == ListChangedType.ItemMoved),
                         e =>
                         new AbstractListChangeEvent<T>(
                             new[] { AbstractListChangeItem<T>.CreateMoveEvent(e.OldIndex, _copy[e.OldIndex], e.NewIndex, _list[e.NewIndex]) })));
            this._resetItems =
                Observable.Publish(
                    Observable.Select(
                         Observable.Where(listChangedEvent, e => e.ListChangedType == ListChangedType.Reset),
                         e =>
                         new AbstractListChangeEvent<T>(
                             new[] { AbstractListChangeItem<T>.CreateResetEvent(_list) })));

            // This is subscribed before anything else, so the list over _copy is the first
            // observer of every stream. The projections above read _copy before any observer runs,
            // so they still see the old state.
            subscription.Add(this.Subscribe(_copy.ToAbstractList(uiDispatcher)));
            // Connections start only after the internal observers are attached, so no early
            // notification is lost.
            subscription.Add(listChangedEvent.Connect());
            subscription.Add(_newItems.Connect());
            subscription.Add(_removeItems.Connect());
            subscription.Add(_replaceItems.Connect());
            subscription.Add(_moveItems.Connect());
            subscription.Add(_resetItems.Connect());
            // Every change event this adapter produces is also routed to the base class's
            // UpdateSubscriptions.
            subscription.Add(this.Subscribe(this.UpdateSubscriptions));
            _subscription = subscription;
        }

        /// <summary>
        /// Disposing the returned object detaches the observer from all five change streams and
        /// from whatever the base class emits.
        /// </summary>
        public sealed override IDisposable Subscribe(IObserver<AbstractListChangeEvent<T>> observer)
        {
            Guard.ArgumentIsNotNull(observer, nameof(observer), null);

            CompositeDisposable subscription = new CompositeDisposable();
            subscription.Add(this._newItems.Subscribe(observer));
            subscription.Add(this._removeItems.Subscribe(observer));
            subscription.Add(this._replaceItems.Subscribe(observer));
            subscription.Add(this._moveItems.Subscribe(observer));
            subscription.Add(this._resetItems.Subscribe(observer));
            subscription.Add(base.Subscribe(observer));
            return subscription;
        }

        /// <summary>
        /// The try/finally makes base.Dispose run even if disposing the event connections throws.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                _subscription.Dispose();
            }
            finally
            {
                base.Dispose();
            }
        }

        /// <summary>
        /// For a reset, the list stops raising ListChanged, so changes made to it while the reset
        /// is processed produce no per-item events here.
        /// </summary>
        protected override void OnStartChangeProcessing(AbstractListChangeItem<T> change)
        {
            base.OnStartChangeProcessing(change);

            if (change.ChangeType == AbstractListChangeType.Reset)
            {
                _list.RaiseListChangedEvents = false;
            }
        }

        protected override void OnStopChangeProcessing(AbstractListChangeItem<T> change)
        {
            try
            {
                // After a reset, notifications are turned back on, and ResetBindings raises one
                // Reset notification in place of the ones that were suppressed.
                if (change.ChangeType == AbstractListChangeType.Reset)
                {
                    _list.RaiseListChangedEvents = true;
                    _list.ResetBindings();
                }
            }
            finally
            {
                // The finally block ensures the base class finishes its own processing even if
                // ResetBindings throws.
                base.OnStopChangeProcessing(change);
            }
        }
    }
}
