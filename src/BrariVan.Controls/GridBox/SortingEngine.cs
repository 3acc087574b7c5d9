using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using BrariVan.Common;
using BrariVan.Common.Threading;

namespace BrariVan.Controls.GridBox
{
    /// <summary>
    /// A class with subscription which sorts its destination collection.
    /// </summary>
    /// <typeparam name="T">Type of sorted values</typeparam>
    internal class SortingEngine<T> : IDisposable
    {
        private readonly IAbstractList<T> _destination;
        private readonly IGridBoxRowComparer<T> _gridBoxRowComparer;
        private readonly IAbstractList<T> _source;

        /// <summary>
        /// Two latches guard the two directions: one closes while pushing to the destination, one
        /// while pushing to the source, so echoed events are ignored.
        /// </summary>
        private readonly IDisposable _sortingSubscription = Disposable.Empty;
        private readonly CountDownLatch _inSyncToItemsLatch = new CountDownLatch();
        private readonly CountDownLatch _inSyncToSourceLatch = new CountDownLatch();
        private readonly Queue<AbstractListChangeEvent<T>> _sourceChangeQueue = new Queue<AbstractListChangeEvent<T>>();
        private SortDescriptions _currentSorting = SortDescriptions.Empty;
        private SortedMap<T> _map;
        private IDisposable _subscription = Disposable.Empty;
        private bool _hasSorting;

        /// <summary>
        /// Initializes a new instance of the <see cref="SortingEngine{T}"/> class.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="destination">The destination.</param>
        /// <param name="sorting">The observable containing the sorting.</param>
        public SortingEngine(IAbstractList<T> source, IAbstractList<T> destination, IObservable<SortDescriptions> sorting)
            : this(source, destination, sorting, new GridBoxRowComparer<T>())
        {
        }

        internal SortingEngine(IAbstractList<T> source, IAbstractList<T> destination,
            IObservable<SortDescriptions> sorting, IGridBoxRowComparer<T> gridBoxRowComparer)
        {
            Guard.ArgumentIsNotNull(source, nameof(source));
            Guard.ArgumentIsNotNull(destination, nameof(destination));
            Guard.ArgumentIsNotNull(gridBoxRowComparer, nameof(gridBoxRowComparer));
            Guard.ArgumentIsNotNull(sorting, nameof(sorting));
            _source = source;
            _destination = destination;
            _gridBoxRowComparer = gridBoxRowComparer;
            _map = new SortedMap<T>(gridBoxRowComparer);
            // Starts unsorted; the sorting subscription below switches to sorted mode when a
            // sorting arrives.
            ResetSubscriptions(false); // Sorts are applied only if actual sorting is applied
            _sortingSubscription = sorting.Subscribe(i => ProcessChangeOfSorting(gridBoxRowComparer, i));
        }

        public void Dispose()
        {
            _subscription.Dispose();
            _sortingSubscription.Dispose();
        }

        private void ProcessChangeOfSorting(IGridBoxRowComparer<T> rowComparer, SortDescriptions sortDescriptions)
        {
            // The comparer is updated before the change check, so it always holds the latest
            // sorting.
            _gridBoxRowComparer.SetSorting(sortDescriptions);
            var wasSorting = rowComparer.HasSorting;
            // Skips rebuilding subscriptions when neither the sorting nor its on/off state
            // changed.
            if (_currentSorting == sortDescriptions && wasSorting == _hasSorting)
            {
                return;
            }

            _hasSorting = wasSorting;
            _currentSorting = sortDescriptions;
            ResetSubscriptions(_hasSorting);
        }

        private void ResetSubscriptions(bool hasSorting)
        {
            // Old subscriptions are dropped first so the two modes never both process events.
            _subscription.Dispose();
            if (hasSorting)
            {
                CreateSubscriptions();
            }
            else
            {
                _map.Clear();
                CreateSubscriptionsWithoutSorting();
            }
            // reset _destination
            _source.OnNext(new AbstractListChangeEvent<T>(new[]
            {
                AbstractListChangeItem<T>.CreateInitializeEvent()
            }));
        }

        private void CreateSubscriptionsWithoutSorting()
        {
            var dst = _destination;
            var disposable = new CompositeDisposable();
            disposable.Add(_source.Subscribe(i => ProcessChangesFromSourceWithoutSortings(dst, i)));
            disposable.Add(_destination.Subscribe(ProcessChangesFromDstWithoutSortings));
            _subscription = disposable;
        }

        /// <summary>
        /// Creates subscriptions for all abstract lists which control how source list is reordered
        /// during sorting.
        /// </summary>
        private void CreateSubscriptions()
        {
            var disposable = new CompositeDisposable();
            disposable.Add(_source.Subscribe(ProcessChangesFromSource));
            disposable.Add(_destination.Subscribe(ProcessChangesFromItems));
            _subscription = disposable;
        }

        /// <summary>
        /// Processes the changes from source and performs the action to destination.
        /// </summary>
        /// <param name="changes">Changes from source</param>
        /// <exception cref="NotSupportedException"></exception>
        private void ProcessChangesFromSource(AbstractListChangeEvent<T> changes)
        {
            // Ignores echoes of changes this engine itself just pushed into the source.
            if (_inSyncToSourceLatch.IsClosed)
            {
                // This is an event from source anyway - we do not need to process if it was our inserted temporary event
                return;
            }

            // do not let the items to process changes from source because this can lead to infinite runloop.
            if (_inSyncToItemsLatch.IsClosed)
            {
                _sourceChangeQueue.Enqueue(changes);
                return;
            }

            using (_inSyncToItemsLatch.Enter())
            {
                foreach (var change in changes.Items)
                {
                    switch (change.ChangeType)
                    {
                        case AbstractListChangeType.Initialize:
                            break;
                        case AbstractListChangeType.Insert:
                        {
                            var sortedIndex = _map.Add(change.NewValue, change.NewIndex);
                            _destination.OnNext(new AbstractListChangeEvent<T>(new[]
                            {
                                AbstractListChangeItem<T>.CreateInsertEvent(sortedIndex, change.NewValue)
                            }));
                            break;
                        }
                        case AbstractListChangeType.Remove:
                        {
                            var sortedIndex = _map.RemoveAtPosition(change.OldIndex);
                            _destination.OnNext(new AbstractListChangeEvent<T>(new[]
                            {
                                AbstractListChangeItem<T>.CreateRemoveEvent(sortedIndex, change.OldValue)
                            }));
                            break;
                        }
                        case AbstractListChangeType.Replace:
                        case AbstractListChangeType.Update:
                        {
                            ReplaceItem(change.OldValue, change.NewValue, change.OldIndex);
                            break;
                        }
                        case AbstractListChangeType.Move:
                        {
                            // A move to the same position changes nothing and emits no event.
                            if (change.OldIndex != change.NewIndex)
                            {
                                // Remove then add keeps both index maps consistent; the emitted
                                // move uses sorted indices.
                                var oldSortedIndex = _map.RemoveAtPosition(change.OldIndex);
                                var newSortedIndex = _map.Add(change.NewValue, change.NewIndex);
                                _destination.OnNext(new AbstractListChangeEvent<T>(new[]
                                {
                                    AbstractListChangeItem<T>.CreateMoveEvent(oldSortedIndex, change.OldValue, newSortedIndex,
                                        change.NewValue)
                                }));
                            }
                            break;
                        }
                        case AbstractListChangeType.Reset:
                            _map.Clear();
                            _map = new SortedMap<T>(change.Elements, _gridBoxRowComparer);
                            _destination.OnNext(new AbstractListChangeEvent<T>(new[]
                            {
                                AbstractListChangeItem<T>.CreateResetEvent(_map)
                            }));
                            break;
                        default:
                            throw new NotSupportedException(change.ChangeType.ToString());
                    }
                }
            }

            // do not forget to process changes from source which were previously discarded
            if (_sourceChangeQueue.Count > 0)
            {
                ProcessChangesFromSource(_sourceChangeQueue.Dequeue());
            }
        }

        private void ReplaceItem(T oldItem, T newItem, int position)
        {
            int newIndex;
            int oldIndex;
            _map.ReplaceAtPosition(position, newItem, out oldIndex, out newIndex);

            _destination.OnNext(new AbstractListChangeEvent<T>(new[]
            {
                AbstractListChangeItem<T>.CreateReplaceEvent(oldIndex, oldItem, newIndex,
                    newItem)
            }));
        }

        /// <summary>
        /// Processes the changes from items - visible collation - and forwards the action to source.
        /// </summary>
        /// <param name="changes">Changes from destination</param>
        private void ProcessChangesFromItems(AbstractListChangeEvent<T> changes)
        {
            if (_inSyncToItemsLatch.IsClosed)
            {
                // This is an event from source anyway - we do not need to process if it was our inserted temporary event
                return;
            }
            foreach (var change in changes.Items)
            {
                switch (change.ChangeType)
                {
                    case AbstractListChangeType.Insert:
                        // An insert made directly in the sorted view is undone there and re-sent
                        // to the source at position 0, so it comes back at its sorted index.
                        using (_inSyncToItemsLatch.Enter())
                        {
                            _destination.OnNext(new AbstractListChangeEvent<T>(
                                new[] {AbstractListChangeItem<T>.CreateRemoveEvent(change.NewIndex, change.NewValue)}
                                ));
                        }
                        _source.OnNext(new AbstractListChangeEvent<T>(new[]
                        {
                            AbstractListChangeItem<T>.CreateInsertEvent(0, change.NewValue)
                        }));
                        break;
                    case AbstractListChangeType.Remove:
                        // The map is updated here, so the source's echo of this removal must be
                        // ignored.
                        using (_inSyncToSourceLatch.Enter())
                        {
                            var position = _map.RemoveAtIndex(change.OldIndex);
                            _source.OnNext(new AbstractListChangeEvent<T>(new[]
                            {
                                AbstractListChangeItem<T>.CreateRemoveEvent(position, change.OldValue)
                            }));
                        }
                        break;
                    case AbstractListChangeType.Replace:
                    {
                        // Map sorted index to original position; the position is unchanged by a
                        // replace.
                        var position = _map.GetPosition(change.OldIndex);
                        _source.OnNext(new AbstractListChangeEvent<T>(new[]
                        {
                            AbstractListChangeItem<T>.CreateReplaceEvent(position, change.OldValue, position,
                                change.NewValue)
                        }));
                        break;
                    }
                    case AbstractListChangeType.Update:
                    {
                        // An update becomes in-place moves at every original position holding this
                        // value so the source re-emits them.
                        var newItems = _map.GetPositions(change.NewValue)
                            .Select(
                                pos =>
                                    AbstractListChangeItem<T>.CreateMoveEvent(pos, change.NewValue, pos, change.NewValue))
                            .ToArray();
                        _source.OnNext(new AbstractListChangeEvent<T>(newItems));
                        break;
                    }
                    default:
                        // Other change types from the sorted view are not forwarded.
                        continue;
                }
            }
        }

        /// <summary>
        /// Processes the changes from source and performs the action to destination.
        /// </summary>
        /// <param name="changes">Changes from source</param>
        private void ProcessChangesFromSourceWithoutSortings(IObserver<AbstractListChangeEvent<T>> itemsAbstractList,
            AbstractListChangeEvent<T> changes)
        {
            if (_inSyncToSourceLatch.IsClosed)
            {
                // This is an event from source anyway - we do not need to process if it was our inserted temporary event
                return;
            }
            using (_inSyncToItemsLatch.Enter())
            {
                itemsAbstractList.OnNext(changes);
            }
        }

        /// <summary>
        /// Processes the changes from destination and performs the action to source.
        /// </summary>
        /// <param name="changes">Changes from source</param>
        private void ProcessChangesFromDstWithoutSortings(AbstractListChangeEvent<T> changes)
        {
            if (_inSyncToItemsLatch.IsClosed)
            {
                // This is an event from source anyway - we do not need to process if it was our inserted temporary event
                return;
            }

            // do not let the items to process these changes because this can lead to infinite runloop.
            using (_inSyncToSourceLatch.Enter())
            {
                _source.OnNext(changes);
            }
        }
    }
}
