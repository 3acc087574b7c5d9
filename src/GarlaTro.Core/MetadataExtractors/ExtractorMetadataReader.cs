/*
 * Reads metadata from providers on a task scheduler given to the constructor, and collects it into
 * one shared list. Each ReadMetadataProvider task completes with an empty sequence, so the
 * collected items are only available as a snapshot from GetMetadata. StartMetadataBatch returns a
 * do-nothing disposable and Stop does nothing, so neither affects collection.
 */
namespace GarlaTro.Core.MetadataExtractors
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Disposables;
    using System.Threading.Tasks;

    using BrariVan.Common;

    using GarlaTro.Contracts;
    using GarlaTro.Contracts.Metadata;

    internal sealed class ExtractorMetadataReader : IExtractorMetadataReader
    {
        /// <summary>
        /// Bound to the constructor's scheduler, so every read runs there.
        /// </summary>
        private readonly TaskFactory _taskFactory;

        /// <summary>
        /// Shared by all read tasks, which may run concurrently, so every access locks on it.
        /// </summary>
        private readonly List<BaseMetadata> _metadata;

        public ExtractorMetadataReader(TaskScheduler scheduler)
        {
            Guard.ArgumentIsNotNull(scheduler, "scheduler");

            _metadata = new List<BaseMetadata>();
            _taskFactory = new TaskFactory(scheduler);
        }

        public IDisposable StartMetadataBatch()
        {
            return Disposable.Empty;
        }

        public Task<IEnumerable<BaseMetadata>> ReadMetadataProvider(IMetadataProvider metadataProvider)
        {
            // The provider's metadata is not returned through this task; it is added to the shared
            // list.
            return _taskFactory.StartNew(() => ReadMetadata(metadataProvider));
        }

        public void Stop()
        {
        }

        public BaseMetadata[] GetMetadata()
        {
            lock (_metadata)
            {
                // Returns a copy, so callers can enumerate it while reads keep adding.
                return _metadata.ToArray();
            }
        }

        private IEnumerable<BaseMetadata> ReadMetadata(IMetadataProvider metadataProvider)
        {
            // Fully enumerates the provider before taking the lock, so a slow provider does not
            // block other readers.
            BaseMetadata[] localMetadata = metadataProvider.GetMetadata().ToArray();

            lock (_metadata)
            {
                _metadata.AddRange(localMetadata);
            }
            // Empty by design; results are retrieved with GetMetadata.
            return Enumerable.Empty<BaseMetadata>();
        }
    }
}
