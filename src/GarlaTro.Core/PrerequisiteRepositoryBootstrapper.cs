/*
 * Builds the prerequisite repository, a metadata reader, a core metadata provider and a metadata
 * loader for one run, loads metadata from application descriptors, and returns the repository as a
 * controller once loading ends. The public constructors chain into the internal one, which
 * supplies default factories and keeps the scheduler inside a TaskFactory; every created
 * component, the configuration task and the final continuation use that scheduler. The RunAsync
 * overloads feed into each other: with no configurations, one is produced by the configuration
 * factory; configurations become descriptors through the descriptor factory; the descriptor
 * overload does the actual wiring. EnableFullLogging only affects the repositories created by
 * RunAsync calls made after it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Configuration;
using GarlaTro.Contracts.Descriptors;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Core.Configuration;
using GarlaTro.Core.Descriptors;
using GarlaTro.Core.Logging;
using GarlaTro.Core.MetadataLoaders;

namespace GarlaTro.Core
{
    public sealed class PrerequisiteRepositoryBootstrapper : IPrerequisiteRepositoryBootstrapper
    {
        /// <summary>
        /// One static logger shared by all instances, used only for the debug messages around
        /// loader creation.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger("GarlaTro");
        private readonly TaskFactory _taskFactory;
        /// <summary>
        /// Passed to the metadata reader and used for a fault in the loading task, so that fault is
        /// handled or rethrown rather than only logged.
        /// </summary>
        private readonly IExceptionHandlingStrategy _unhandledExceptionHandlingStrategy;
        /// <summary>
        /// Passed only to the repository factory, where the default factory builds the repository's
        /// exception logging strategy from it.
        /// </summary>
        private readonly IExceptionHandlingStrategy _logExceptionHandlingStrategy;
        private readonly IFactory<IApplicationConfiguration, IApplicationDescriptor> _applicationDescriptorFactory;
        private readonly IFactory<IApplicationConfiguration> _applicationConfigurationFactory;
        private readonly IFactory<IPrerequisiteRepositoryController, IExceptionHandlingStrategy, TaskScheduler, MetadataReader> _metadataReaderFactory;
        private readonly IFactory<IExceptionHandlingStrategy, TaskScheduler, Func<Stream>, IPrerequisiteRepositoryController> _repositoryFactory;
        private readonly IFactory<IPrerequisiteRepository, IObservable<BaseMetadata>, TaskScheduler, IMetadataProvider> _coreMetadataProviderFactory;
        private readonly IFactory<IPrerequisiteRepositoryController, IMetadataReader, TaskScheduler, IMetadataLoader> _metadataLoaderFactory;
        /// <summary>
        /// Stays null until EnableFullLogging is called; with the default repository factory, null
        /// means the repository gets the exception logging strategy instead of full logging to a
        /// stream.
        /// </summary>
        private Func<Stream> _loggingStreamFactory;

        /// <summary>
        /// Uses the default ApplicationConfigurationFactory as the source of configurations for the
        /// parameterless RunAsync.
        /// </summary>
        public PrerequisiteRepositoryBootstrapper(IExceptionHandlingStrategy unhandledExceptionHandlingStrategy, IExceptionHandlingStrategy logExceptionHandlingStrategy, TaskScheduler scheduler)
            : this(unhandledExceptionHandlingStrategy, logExceptionHandlingStrategy, scheduler, new ApplicationConfigurationFactory())
        {
        }

        /// <summary>
        /// Supplies the default factories; the descriptor factory gets its own TaskFactory on the
        /// same scheduler.
        /// </summary>
        public PrerequisiteRepositoryBootstrapper(IExceptionHandlingStrategy unhandledExceptionHandlingStrategy, IExceptionHandlingStrategy logExceptionHandlingStrategy, TaskScheduler scheduler, IFactory<IApplicationConfiguration> applicationConfigurationFactory)
            : this(unhandledExceptionHandlingStrategy, logExceptionHandlingStrategy, scheduler, applicationConfigurationFactory, new ApplicationDescriptorFactory(new TaskFactory(scheduler)), new MetadataReaderFactory(), new PrerequisiteRepositoryFactory(), new CoreMetadataProviderFactory(), new MetadataLoaderFactory())
        {
        }

        /// <summary>
        /// Every factory can be replaced here, and each argument is checked for null, so a missing
        /// dependency fails at construction rather than inside RunAsync.
        /// </summary>
        internal PrerequisiteRepositoryBootstrapper(
            IExceptionHandlingStrategy unhandledExceptionHandlingStrategy,
            IExceptionHandlingStrategy logExceptionHandlingStrategy,
            TaskScheduler scheduler,
            IFactory<IApplicationConfiguration> applicationConfigurationFactory,
            IFactory<IApplicationConfiguration, IApplicationDescriptor> applicationDescriptorFactory,
            IFactory<IPrerequisiteRepositoryController, IExceptionHandlingStrategy, TaskScheduler, MetadataReader> metadataReaderFactory,
            IFactory<IExceptionHandlingStrategy, TaskScheduler, Func<Stream>, IPrerequisiteRepositoryController> repositoryFactory,
            IFactory<IPrerequisiteRepository, IObservable<BaseMetadata>, TaskScheduler, IMetadataProvider> coreMetadataProviderFactory,
            IFactory<IPrerequisiteRepositoryController, IMetadataReader, TaskScheduler, IMetadataLoader> metadataLoaderFactory)
        {
            Guard.ArgumentIsNotNull(scheduler, "scheduler");
            Guard.ArgumentIsNotNull(unhandledExceptionHandlingStrategy, "unhandledExceptionHandlingStrategy");
            Guard.ArgumentIsNotNull(logExceptionHandlingStrategy, "logExceptionHandlingStrategy");
            Guard.ArgumentIsNotNull(applicationDescriptorFactory, "applicationDescriptorFactory");
            Guard.ArgumentIsNotNull(applicationConfigurationFactory, "applicationConfigurationFactory");
            Guard.ArgumentIsNotNull(metadataReaderFactory, "metadataReaderFactory");
            Guard.ArgumentIsNotNull(repositoryFactory, "repositoryFactory");
            Guard.ArgumentIsNotNull(coreMetadataProviderFactory, "coreMetadataProviderFactory");
            Guard.ArgumentIsNotNull(metadataLoaderFactory, "metadataLoaderFactory");

            // The scheduler is reached later only through this factory's Scheduler property.
            _taskFactory = new TaskFactory(scheduler);
            _applicationDescriptorFactory = applicationDescriptorFactory;
            _applicationConfigurationFactory = applicationConfigurationFactory;
            _metadataReaderFactory = metadataReaderFactory;
            _repositoryFactory = repositoryFactory;
            _coreMetadataProviderFactory = coreMetadataProviderFactory;
            _metadataLoaderFactory = metadataLoaderFactory;
            _unhandledExceptionHandlingStrategy = unhandledExceptionHandlingStrategy;
            _logExceptionHandlingStrategy = logExceptionHandlingStrategy;
        }

        /// <summary>
        /// Each call replaces the previous stream factory; it is read at the start of each
        /// RunAsync, so runs already started keep the logging they were built with.
        /// </summary>
        public void EnableFullLogging(Func<Stream> loggingStreamFactory)
        {
            Guard.ArgumentIsNotNull(loggingStreamFactory, "loggingStreamFactory");

            _loggingStreamFactory = loggingStreamFactory;
        }

        public Task<IPrerequisiteRepositoryController> RunAsync(params IMetadataProvider[] metadataProviders)
        {
            Guard.ArgumentIsNotNull(metadataProviders, "metadataProviders");

            // Calling this already starts the configuration task on the scheduler, but its result
            // is waited for only when the returned sequence is enumerated.
            var configurations = GetApplicationConfigurations();
            return RunAsync(configurations, metadataProviders);
        }

        public Task<IPrerequisiteRepositoryController> RunAsync(IEnumerable<IApplicationConfiguration> applicationConfigurations, params IMetadataProvider[] metadataProviders)
        {
            Guard.ArgumentIsNotNull(applicationConfigurations, "applicationConfigurations");
            Guard.ArgumentIsNotNull(metadataProviders, "metadataProviders");

            // Select is lazy, so the descriptor factory runs once per configuration each time the
            // sequence is enumerated, not here.
            var descriptors = applicationConfigurations.Select(configuration => _applicationDescriptorFactory.Create(configuration));
            return RunAsync(descriptors, metadataProviders);
        }

        /// <summary>
        /// The order of creation matters: the repository is needed by the reader, the loader and
        /// the core provider, and the reader is needed by the loader and the core provider.
        /// </summary>
        public Task<IPrerequisiteRepositoryController> RunAsync(IEnumerable<IApplicationDescriptor> applicationDescriptors, params IMetadataProvider[] metadataProviders)
        {
            Guard.ArgumentIsNotNull(applicationDescriptors, "applicationDescriptors");
            Guard.ArgumentIsNotNull(metadataProviders, "metadataProviders");

            Logger.Debug("Creating metadata loader");
            var repository = _repositoryFactory.Create(_logExceptionHandlingStrategy, Scheduler, _loggingStreamFactory);
            var reader = _metadataReaderFactory.Create(repository, _unhandledExceptionHandlingStrategy, Scheduler);
            var loader = _metadataLoaderFactory.Create(repository, reader, Scheduler);
            // The dynamic descriptor comes first, ahead of the caller's descriptors; because its
            // method is an iterator, the core provider is created, and its debug messages are
            // logged, only when the loader enumerates this sequence, after the message below.
            var descriptors = GetDynamicApplicationDescriptors(repository, reader, metadataProviders).Concat(applicationDescriptors);
            Logger.Debug("Metadata loader was created");

            // The continuation runs on the same scheduler and always yields the same repository
            // instance that the reader and loader were built over.
            return loader.LoadMetadataAsync(descriptors).ContinueWith(task =>
            {
                // For a faulted load, only the first inner exception goes to the strategy; if the
                // strategy throws, the returned task faults with it, otherwise the repository is
                // still returned. A cancelled load has no exception, so it also returns the
                // repository.
                if (task.Exception != null)
                    _unhandledExceptionHandlingStrategy.HandleOrRethrow(task.Exception.InnerException);

                return repository;
            }, Scheduler);
        }

        private TaskScheduler Scheduler { get { return _taskFactory.Scheduler; } }

        /// <summary>
        /// Produces a sequence of exactly one configuration.
        /// </summary>
        private IEnumerable<IApplicationConfiguration> GetApplicationConfigurations()
        {
            // Enumerable.Repeat evaluates its argument immediately, so the task starts here;
            // reading Result blocks the enumerating thread until the factory finishes, and a
            // failure in the factory surfaces there as an AggregateException.
            return Enumerable.Repeat(_taskFactory.StartNew(_applicationConfigurationFactory.Create), 1).Select(task => task.Result);
        }

        /// <summary>
        /// An iterator: nothing inside runs until the result is enumerated, and each enumeration
        /// creates a new core metadata provider.
        /// </summary>
        private IEnumerable<IApplicationDescriptor> GetDynamicApplicationDescriptors(IPrerequisiteRepositoryController repository, MetadataReader reader, IMetadataProvider[] metadataProviders)
        {
            Logger.Debug("Creating dynamic metadata application descriptor");
            // Room for the core provider plus every caller-supplied provider; with two providers
            // the capacity is 3.
            var providerDescriptors = new List<MetadataProviderDescriptor>(metadataProviders.Length + 1);
            // The core provider always comes first and receives the reader as its metadata
            // observable, so it is tied to this run's repository and reader.
            providerDescriptors.Add(new MetadataProviderDescriptor(_coreMetadataProviderFactory.Create(repository, reader, Scheduler)));
            providerDescriptors.AddRange(metadataProviders.Select(provider => new MetadataProviderDescriptor(provider)));
            // All providers share one module in one application descriptor, which is yielded once.
            var moduleDescriptor = new ModuleDescriptor("Dynamic metadata module", providerDescriptors);
            Logger.Debug("Created dynamic metadata application descriptor");
            yield return new ApplicationDescriptor("Dynamic metadata application", new[] { moduleDescriptor });
        }

        /// <summary>
        /// Default repository factory used by the public constructors.
        /// </summary>
        private sealed class PrerequisiteRepositoryFactory : IFactory<IExceptionHandlingStrategy, TaskScheduler, Func<Stream>, IPrerequisiteRepositoryController>
        {
            public IPrerequisiteRepositoryController Create(IExceptionHandlingStrategy exceptionHandlingStrategy, TaskScheduler scheduler, Func<Stream> loggingStreamFactory)
            {
                // Without a stream factory, the repository logs through the exception handling
                // strategy.
                IPrerequisiteRepositoryLoggingStrategy loggingStrategy = new ExceptionPrerequisiteRepositoryLoggingStrategy(exceptionHandlingStrategy, scheduler);
                // With a stream factory, entries are written to the streams it creates, with a
                // batch size of 100 and a two-second period, and the exception strategy built
                // above is discarded.
                if (loggingStreamFactory != null)
                    loggingStrategy = new PrerequisiteRepositoryLoggingStrategy(
                        new LoggingEntryWriter(loggingStreamFactory),
                        scheduler,
                        batchSize: 100,
                        period: TimeSpan.FromSeconds(2));
                return new PrerequisiteRepository(loggingStrategy, scheduler);
            }
        }

        private sealed class CoreMetadataProviderFactory : IFactory<IPrerequisiteRepository, IObservable<BaseMetadata>, TaskScheduler, IMetadataProvider>
        {
            public IMetadataProvider Create(IPrerequisiteRepository repository, IObservable<BaseMetadata> metadataProvider, TaskScheduler scheduler)
            {
                return new CoreMetadataProvider(repository, metadataProvider, scheduler);
            }
        }

        private sealed class MetadataReaderFactory : IFactory<IPrerequisiteRepositoryController, IExceptionHandlingStrategy, TaskScheduler, MetadataReader>
        {
            /// <summary>
            /// The constructor takes the strategy before the repository, the reverse of this
            /// method's parameter order.
            /// </summary>
            public MetadataReader Create(IPrerequisiteRepositoryController repository, IExceptionHandlingStrategy strategy, TaskScheduler scheduler)
            {
                return new MetadataReader(strategy, repository, scheduler);
            }
        }
    }
}
