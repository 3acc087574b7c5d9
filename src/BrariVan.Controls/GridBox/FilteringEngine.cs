/*
 * Keeps a source list and a filtered destination list in step through a FilteredList: source edits
 * become destination events for visible items only, and edits made in the destination are mapped
 * back to source positions. Two latches stop each direction from reacting to the events it
 * produces itself; source events that arrive while the engine writes to the destination are queued
 * and handled afterwards. A new filter set renumbers the FilteredList and resets the destination.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using BrariVan.Common;
using BrariVan.Common.Threading;

namespace BrariVan.Controls.GridBox
{
    internal class FilteringEngine<T> : IDisposable
    {
        /// <summary>
        /// Entered while the engine writes to the destination; ProcessDestinationChanges ignores
        /// events while it is closed, and ProcessSourceChanges queues them.
        /// </summary>
        private readonly CountDownLatch _inSyncToDestinationLatch = new CountDownLatch();
        /// <summary>
        /// Entered while the engine writes to the source; ProcessSourceChanges ignores events while
        /// it is closed.
        /// </summary>
        private readonly CountDownLatch _inSyncToSourceLatch = new CountDownLatch();
        private readonly IAbstractList<T> _source;
        private readonly IAbstractList<T> _destination;
        private readonly IFilteredList<T> _filteredList;
        private readonly CompositeDisposable _itemsSubscription;

        private readonly Queue<AbstractListChangeEvent<T>> _sourceChangeQueue = new Queue<AbstractListChangeEvent<T>>();

        public FilteringEngine(IAbstractList<T> source, IAbstractList<T> destination, IObservable<GridBoxFilters> filterChanged)
        {
            Guard.ArgumentIsNotNull(source, "source");
            Guard.ArgumentIsNotNull(destination, "destination");
            Guard.ArgumentIsNotNull(filterChanged, "filterChanged");

            _source = source;
            _destination = destination;
            _filteredList = new FilteredList<T>();

            var subscription = new CompositeDisposable();
            subscription.Add(filterChanged.Subscribe(UpdateFilters));
            subscription.Add(_source.Subscribe(ProcessSourceChanges));
            subscription.Add(_destination.Subscribe(ProcessDestinationChanges));
            _itemsSubscription = subscription;

            // Sent only after all three subscriptions exist; ProcessSourceChanges has no case for
            // Initialize, and ProcessDestinationChanges answers an Initialize with a destination
            // reset.
            source.OnNext(new AbstractListChangeEvent<T>(AbstractListChangeItem<T>.CreateInitializeEvent()));
        }

        /// <summary>
        /// Ends the filter, source and destination subscriptions together.
        /// </summary>
        public void Dispose()
        {
            _itemsSubscription.Dispose();
        }

        /// <summary>
        /// Each filter set rebuilds visibility for every item, and the destination gets a single
        /// reset rather than per-item changes.
        /// </summary>
        private void UpdateFilters(GridBoxFilters filters)
        {
            _filteredList.SetFilter(new FilterMatcher<T>(filters));
            _destination.OnNext(new AbstractListChangeEvent<T>(AbstractListChangeItem<T>.CreateResetEvent(_filteredList)));
        }

        private void ProcessSourceChanges(AbstractListChangeEvent<T> changes)
        {
            // Source events that arrive while a destination edit is being copied to the source are
            // dropped, so that edit is not mapped back a second time.
            if (_inSyncToSourceLatch.IsClosed)
            {
                return;
            }

            if (_inSyncToDestinationLatch.IsClosed)
            {
                // A source event arriving during another source batch, for instance one raised by
                // a destination update, waits in the queue and runs once the current batch
                // finishes.
                _sourceChangeQueue.Enqueue(changes);
                return;
            }

            using (_inSyncToDestinationLatch.Enter())
            {
                foreach (var change in changes.Items)
                {
                    switch (change.ChangeType)
                    {
                        case AbstractListChangeType.Insert:
                            {
                                int nextFilteredIndex = _filteredList.InsertSource(change.NewIndex, change.NewValue);
                                if (nextFilteredIndex < 0)
                                {
                                    // continue moves on to the next change in the batch, since a
                                    // hidden insert has no destination counterpart.
                                    continue;
                                }

                                _destination.OnNext(new AbstractListChangeEvent<T>(AbstractListChangeItem<T>.CreateInsertEvent(nextFilteredIndex, change.NewValue)));
                            }
                            break;

                        case AbstractListChangeType.Remove:
                            {
                                int filteredIndex = _filteredList.RemoveSource(change.OldIndex);
                                if (filteredIndex < 0)
                                {
                                    continue;
                                }

                                _destination.OnNext(new AbstractListChangeEvent<T>(AbstractListChangeItem<T>.CreateRemoveEvent(filteredIndex, change.OldValue)));
                            }
                            break;

                        case AbstractListChangeType.Replace:
                        case AbstractListChangeType.Move:
                        case AbstractListChangeType.Update:
                            {
                                // Four outcomes from the old and new filtered indexes: visible to
                                // visible becomes a Move or Replace, visible to hidden a Replace
                                // plus Remove at the old index, hidden to visible an Insert, and
                                // hidden to hidden sends nothing.
                                int nextFilteredIndex = _filteredList.ReplaceSource(change.OldIndex, change.NewIndex, change.NewValue, out int oldFilteredIndex);

                                if (oldFilteredIndex >= 0)
                                {
                                    var eventItems = new List<AbstractListChangeItem<T>>();

                                    // An Update reports the new value on both sides.
                                    var oldValue = change.ChangeType == AbstractListChangeType.Update ? change.NewValue : change.OldValue;
                                    if (nextFilteredIndex >= 0)
                                    {
                                        if (change.ChangeType == AbstractListChangeType.Move)
                                        {
                                            eventItems.Add(AbstractListChangeItem<T>.CreateMoveEvent(oldFilteredIndex, oldValue, nextFilteredIndex, change.NewValue));
                                        }
                                        else
                                        {
                                            eventItems.Add(AbstractListChangeItem<T>.CreateReplaceEvent(oldFilteredIndex, oldValue, nextFilteredIndex, change.NewValue));
                                        }
                                    }
                                    else
                                    {
                                        // Replacing first and then removing at the same index
                                        // gives the destination the new value before it
                                        // disappears, both in one event.
                                        eventItems.Add(AbstractListChangeItem<T>.CreateReplaceEvent(oldFilteredIndex, oldValue, oldFilteredIndex, change.NewValue));
                                        eventItems.Add(AbstractListChangeItem<T>.CreateRemoveEvent(oldFilteredIndex, change.NewValue));
                                    }

                                    _destination.OnNext(new AbstractListChangeEvent<T>(eventItems.ToArray()));
                                }
                                else if (nextFilteredIndex >= 0)
                                {
                                    _destination.OnNext(new AbstractListChangeEvent<T>(AbstractListChangeItem<T>.CreateInsertEvent(nextFilteredIndex, change.NewValue)));
                                }
                            }

                            break;

                        case AbstractListChangeType.Reset:
                            {
                                _filteredList.ResetSource(change.Elements);
                                _destination.OnNext(new AbstractListChangeEvent<T>(AbstractListChangeItem<T>.CreateResetEvent(_filteredList)));
                            }

                            break;
                    }
                }
            }

            // Only one queued event is taken here; its own run dequeues the next, so the queue
            // drains one batch at a time.
            if (_sourceChangeQueue.Count > 0)
            {
                ProcessSourceChanges(_sourceChangeQueue.Dequeue());
            }
        }

        private void ProcessDestinationChanges(AbstractListChangeEvent<T> changes)
        {
            // Destination events arriving while the engine writes to the destination are not
            // copied back to the source.
            if (_inSyncToDestinationLatch.IsClosed)
            {
                return;
            }

            using (_inSyncToSourceLatch.Enter())
            {
                foreach (var change in changes.Items)
                {
                    switch (change.ChangeType)
                    {
                        case AbstractListChangeType.Insert:
                            {
                                // The source gets the insert even when the value fails the filter;
                                // the destination instead drops the item again at the same index.
                                int newSourceIndex = _filteredList.InsertDestination(change.NewIndex, change.NewValue, out bool filtered);
                                if (filtered)
                                {
                                    SyncToDestiantion(new AbstractListChangeEvent<T>(AbstractListChangeItem<T>.CreateRemoveEvent(change.NewIndex, change.NewValue)));
                                }

                                _source.OnNext(new AbstractListChangeEvent<T>(AbstractListChangeItem<T>.CreateInsertEvent(newSourceIndex, change.NewValue)));
                            }
                            break;

                        case AbstractListChangeType.Remove:
                            {
                                // Returns the source position, which the source's Remove event
                                // uses.
                                int newSourceIndex = _filteredList.RemoveDestination(change.OldIndex);
                                _source.OnNext(new AbstractListChangeEvent<T>(AbstractListChangeItem<T>.CreateRemoveEvent(newSourceIndex, change.OldValue)));
                            }
                            break;

                        case AbstractListChangeType.Replace:
                        case AbstractListChangeType.Move:
                            {
                                int newSourceIndex = _filteredList.ReplaceDestination(change.OldIndex, change.NewIndex, change.NewValue, out int oldSourcePosition, out bool filtered);
                                if (filtered)
                                {
                                    SyncToDestiantion(new AbstractListChangeEvent<T>(
                                        AbstractListChangeItem<T>.CreateRemoveEvent(change.NewIndex, change.NewValue)));
                                }
                                // Moves and replaces both reach the source as a Replace event
                                // carrying the old and new source positions.
                                _source.OnNext(new AbstractListChangeEvent<T>(AbstractListChangeItem<T>.CreateReplaceEvent(oldSourcePosition, change.OldValue, newSourceIndex, change.NewValue)));
                            }
                            break;

                        case AbstractListChangeType.Initialize:
                            SyncToDestiantion(new AbstractListChangeEvent<T>(AbstractListChangeItem<T>.CreateResetEvent(_filteredList)));
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Wraps a destination write in the destination latch so ProcessDestinationChanges skips
        /// the echo and source events arriving meanwhile are queued.
        /// </summary>
        private void SyncToDestiantion(AbstractListChangeEvent<T> changeEvent)
        {
            using (_inSyncToDestinationLatch.Enter())
            {
                _destination.OnNext(changeEvent);
            }
        }
    }
}
