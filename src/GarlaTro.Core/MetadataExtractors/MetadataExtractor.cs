/*
 * Extracts metadata for one application configuration while ignoring prerequisites. A descriptor
 * is built from the configuration, then a loader walks that descriptor and feeds a fresh reader,
 * whose collected metadata becomes the returned array. Every step is chained as a task on the
 * single scheduler given at construction, and the shared Default instance uses
 * TaskScheduler.Default for all of them. Descriptor creation must finish before loading starts,
 * and the reader is queried only after the load task completes. The nested reader factory gives
 * the Default instance a new ExtractorMetadataReader for each extraction.
 */
namespace GarlaTro.Core.MetadataExtractors
{
    using System.Threading.Tasks;

    using BrariVan.Common;
    using BrariVan.Common.Extensions;

    using GarlaTro.Contracts;
    using GarlaTro.Contracts.Configuration;
    using GarlaTro.Contracts.Descriptors;
    using GarlaTro.Contracts.Metadata;
    using GarlaTro.Core.Descriptors;
    using GarlaTro.Core.MetadataLoaders;

    /// <summary>
    ///     Simple implementation of metadata extractor. For internal use only.
    /// </summary>
    public sealed class MetadataExtractor : IMetadataExtractor
    {
        /// <summary>
        ///     Default implementation of metadata extractor.
        /// </summary>
        public static readonly IMetadataExtractor Default = new MetadataExtractor(new MetadataReaderFactory(), new ApplicationDescriptorFactory(new TaskFactory(TaskScheduler.Default)),
                                                                                  new MetadataLoaderFactory(), TaskScheduler.Default);

        /// <summary>
        /// Every task step in this class runs on this scheduler.
        /// </summary>
        private readonly TaskScheduler _scheduler;

        /// <summary>
        /// Built in the constructor from the same scheduler, so the first step started by
        /// ExtractAsync runs where its continuations run.
        /// </summary>
        private readonly TaskFactory _taskFactory;

        /// <summary>
        /// Called once per extraction with the scheduler. The reader it returns is both handed to
        /// the loader and queried for the final result.
        /// </summary>
        private readonly IFactory<TaskScheduler, IExtractorMetadataReader> _metadataReaderFactory;

        /// <summary>
        /// Turns a configuration into the application descriptor. It is invoked once per
        /// ExtractAsync call, inside a task rather than on the caller's thread.
        /// </summary>
        private readonly IFactory<IApplicationConfiguration, IApplicationDescriptor> _applicationFactory;

        /// <summary>
        /// Builds a loader from a prerequisite repository controller, a reader and a scheduler. The
        /// loader receives the same reader that GetMetadataAsync later queries, so whatever it
        /// loads ends up in the result.
        /// </summary>
        private readonly IFactory<IPrerequisiteRepositoryController, IMetadataReader, TaskScheduler, MetadataLoaders.IMetadataLoader> _metadataLoaderFactory;

        /// <summary>
        /// Only the Default field outside this assembly's code can reach an instance, and all four
        /// dependencies are required.
        /// </summary>
        internal MetadataExtractor(IFactory<TaskScheduler, IExtractorMetadataReader> metadataReaderFactory,
                                   IFactory<IApplicationConfiguration, IApplicationDescriptor> applicationFactory,
                                   IFactory<IPrerequisiteRepositoryController, IMetadataReader, TaskScheduler, MetadataLoaders.IMetadataLoader> metadataLoaderFactory, TaskScheduler scheduler)
        {
            // Every dependency is checked with Guard before any field is assigned.
            Guard.ArgumentIsNotNull(scheduler, "scheduler");
            Guard.ArgumentIsNotNull(applicationFactory, "applicationFactory");
            Guard.ArgumentIsNotNull(metadataReaderFactory, "metadataReaderFactory");
            Guard.ArgumentIsNotNull(metadataLoaderFactory, "metadataLoaderFactory");

            _scheduler = scheduler;
            _metadataReaderFactory = metadataReaderFactory;
            _applicationFactory = applicationFactory;
            _metadataLoaderFactory = metadataLoaderFactory;
            // A single factory is created here and reused for every call, rather than building one
            // per extraction.
            _taskFactory = new TaskFactory(_scheduler);
        }

        /// <summary>
        /// Apart from the argument check, no work happens on the caller's thread. Each call builds
        /// its own descriptor, reader and loader, so calls do not share collected metadata.
        /// </summary>
        public Task<BaseMetadata[]> ExtractAsync(IApplicationConfiguration configuration)
        {
            // This check runs before any task is started.
            Guard.ArgumentIsNotNull(configuration, "configuration");

            // The application descriptor is built on the scheduler, and metadata loading starts
            // afterward; Unwrap flattens the nested task. If the descriptor factory fails,
            // task.Result rethrows inside the continuation, which faults the returned task.
            return _taskFactory.StartNew(() => _applicationFactory.Create(configuration)).ContinueWith(task => GetMetadataAsync(task.Result), _scheduler).Unwrap(_scheduler);
        }

        /// <summary>
        /// Reached only from the continuation in ExtractAsync, so the descriptor already exists and
        /// this runs on the scheduler. The loader is given a one-element array holding just this
        /// descriptor.
        /// </summary>
        private Task<BaseMetadata[]> GetMetadataAsync(IApplicationDescriptor applicationDescriptor)
        {
            // A new reader per extraction keeps collected metadata separate between calls.
            IExtractorMetadataReader metadataReader = _metadataReaderFactory.Create(_scheduler);

            // A null prerequisite repository is used, so only metadata is collected while
            // prerequisites are ignored.
            return _metadataLoaderFactory.Create(NullPrerequisiteRepository.Default, metadataReader, _scheduler).LoadMetadataAsync(new[] { applicationDescriptor }).ContinueWith(task =>
                                                                                                                                                                                     {
                                                                                                                                                                                         // A faulted load is rethrown, wrapped in another
                                                                                                                                                                                         // AggregateException, so that partial metadata is
                                                                                                                                                                                         // never returned; if the load succeeds the result is
                                                                                                                                                                                         // everything the reader collected.
                                                                                                                                                                                         if (task.Exception != null)
                                                                                                                                                                                         {
                                                                                                                                                                                             throw task.Exception;
                                                                                                                                                                                         }

                                                                                                                                                                                         return metadataReader.GetMetadata();
                                                                                                                                                                                     }, _scheduler);
        }

        /// <summary>
        /// Default is constructed with this factory. It passes the scheduler straight to a new
        /// ExtractorMetadataReader on every Create call, which keeps each extraction's reader
        /// separate.
        /// </summary>
        private sealed class MetadataReaderFactory : IFactory<TaskScheduler, IExtractorMetadataReader>
        {
            public IExtractorMetadataReader Create(TaskScheduler scheduler)
            {
                return new ExtractorMetadataReader(scheduler);
            }
        }
    }
}
