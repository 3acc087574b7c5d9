/*
 * Turns a flat metadata stream into ordered batches. OnMetadata collects items under a lock until
 * a BatchCompletedMetadata arrives, swaps in a fresh list, sorts the finished list outside the
 * lock and pushes it into a ReplaySubject. Subscribers get the batches through GetValue, delivered
 * on the given TaskScheduler. Errors and completion of the source stream pass straight through.
 * The DBNull provider just hands out DBNull.Value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Contracts.Context;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Core.PrerequisiteProviders
{
    /// <summary>
    /// Gathers the metadata read between a batch start and its completion and hands each batch
    /// on as one list, in the order of the providers that gave it (their order context). Batches
    /// seen before a subscriber came are replayed to it.
    /// </summary>
    internal sealed class OrderedMetadataProvider
        : ISyncPrerequisiteProvider<IObservable<IEnumerable<BaseMetadata>>>, ISyncPrerequisiteProvider<DBNull>, IDisposable
    {
        private readonly object _sync = new object();
        /// <summary>
        /// An unbounded replay, so every batch since construction is kept and replayed to each new
        /// subscriber.
        /// </summary>
        private readonly ReplaySubject<IEnumerable<BaseMetadata>> _batches = new ReplaySubject<IEnumerable<BaseMetadata>>();
        private readonly IObservable<IEnumerable<BaseMetadata>> _batchesOnScheduler;
        private readonly IDisposable _subscription;
        private List<BaseMetadata> _current = new List<BaseMetadata>();

        public OrderedMetadataProvider(IObservable<BaseMetadata> metadataProvider, TaskScheduler scheduler)
        {
            Guard.ArgumentIsNotNull(metadataProvider, "metadataProvider");
            Guard.ArgumentIsNotNull(scheduler, "scheduler");

            // Built once, so every GetValue caller gets the same observable, with delivery running
            // as tasks on the given scheduler.
            _batchesOnScheduler = _batches.ObserveOn(new TaskPoolScheduler(new TaskFactory(scheduler)));
            // The subscription starts in the constructor; batches completed before anyone
            // subscribes are kept by the replay subject.
            _subscription = metadataProvider.Subscribe(OnMetadata, _batches.OnError, _batches.OnCompleted);
        }

        IObservable<IEnumerable<BaseMetadata>> ISyncPrerequisiteProvider<IObservable<IEnumerable<BaseMetadata>>>.GetValue(IPrerequisite prerequisite)
        {
            return _batchesOnScheduler;
        }

        DBNull ISyncPrerequisiteProvider<DBNull>.GetValue(IPrerequisite prerequisite)
        {
            return DBNull.Value;
        }

        public void Dispose()
        {
            _subscription.Dispose();
            _batches.Dispose();
        }

        private void OnMetadata(BaseMetadata metadata)
        {
            List<BaseMetadata> completed = null;

            lock (_sync)
            {
                // Start markers are dropped without clearing the list, so items that arrived
                // before a start marker stay in the batch that follows it.
                if (metadata is BatchStartedMetadata)
                {
                    return;
                }

                if (metadata is BatchCompletedMetadata)
                {
                    // The list is swapped under the lock, so items arriving while this batch is
                    // sorted go into the new list.
                    completed = _current;
                    _current = new List<BaseMetadata>();
                }
                else
                {
                    _current.Add(metadata);
                }
            }

            // Sorting and pushing happen outside the lock, so neither holds _sync.
            if (completed != null)
            {
                // OrderBy is stable: metadata of one provider keep the order they were given in.
                _batches.OnNext(completed.OrderBy(GetOrder).ToArray());
            }
        }

        private static long GetOrder(BaseMetadata metadata)
        {
            var reader = new OrderMetadataContextReader();
            if (metadata.Context != null)
            {
                metadata.Context.Accept(reader);
            }

            // Metadata without a context or without an order sorts last; orders 2, none and 1 come
            // out as 1, 2, none.
            return reader.Order ?? long.MaxValue;
        }
    }
}
