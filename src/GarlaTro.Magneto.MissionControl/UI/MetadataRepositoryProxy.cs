/*
 * Forwards every metadata query to a repository built from metadata pushed by a toolbar
 * controller. Initialize subscribes to that stream, and each value is turned into a repository by
 * the first factory. A failing factory call or a stream error builds a replacement through the
 * invalid-repository factory instead. The current repository is swapped atomically and a
 * manual-reset event is set, so queries made before the first value arrives block until it does.
 * Dispose ends the subscription.
 */
namespace GarlaTro.Magneto.MissionControl.UI
{
    using System;
    using System.Reactive.Disposables;
    using System.Threading;
    using BrariVan.Common;
    using Common.Logging;
    using BrariVan.Shell.Contracts.Modularity;
    using Contracts;
    using GarlaTro.Magneto.MissionControl.Contracts.ToolbarIntegration;

    internal sealed class MetadataRepositoryProxy : IMetadataRepository, IDisposable
    {
        private static readonly ILog Logger = LogManager.GetLogger<MetadataRepositoryProxy>();

        private readonly IFactory<DesktopShellMetadataDto, IMetadataRepository> _repositoryFactory;

        private readonly IFactory<Exception, IMetadataRepository> _invalidRepositoryFactory;

        /// <summary>
        /// Assigning a new subscription disposes the previous one, so calling Initialize again
        /// keeps only the latest stream.
        /// </summary>
        private readonly SerialDisposable _subscription = new SerialDisposable();

        /// <summary>
        /// Set on the first repository and never reset, so it only ever blocks queries that arrive
        /// before any value.
        /// </summary>
        private readonly ManualResetEventSlim _sync;

        private IMetadataRepository _repository;

        public MetadataRepositoryProxy(
            IFactory<DesktopShellMetadataDto, IMetadataRepository> repositoryFactory,
            IFactory<Exception, IMetadataRepository> invalidRepositoryFactory)
        {
            Guard.ArgumentIsNotNull(repositoryFactory, nameof(repositoryFactory));
            Guard.ArgumentIsNotNull(invalidRepositoryFactory, nameof(invalidRepositoryFactory));
            _sync = new ManualResetEventSlim();
            _repositoryFactory = repositoryFactory;
            _invalidRepositoryFactory = invalidRepositoryFactory;
        }

        /// <summary>
        /// Must be called before any query; otherwise GetMetadataRepository waits on the event with
        /// no timeout.
        /// </summary>
        public void Initialize(IToolbarController toolbarController)
        {
            Guard.ArgumentIsNotNull(toolbarController, nameof(toolbarController));
            _subscription.Disposable = toolbarController.GetMetadata()
                .Subscribe(Process, ProcessError);
        }

        public bool IsSingletonEntryPointView(DesktopShellApplicationEntryPointDto entryPoint)
        {
            Guard.ArgumentIsNotNull(entryPoint, nameof(entryPoint));
            return GetMetadataRepository().IsSingletonEntryPointView(entryPoint);
        }

        public byte[] GetViewIcon(DesktopShellApplicationEntryPointDto entryPoint)
        {
            return GetMetadataRepository().GetViewIcon(entryPoint);
        }

        public string GetViewTitle(DesktopShellApplicationEntryPointDto entryPoint)
        {
            return GetMetadataRepository().GetViewTitle(entryPoint);
        }

        public System.Windows.Size? GetViewSize(DesktopShellApplicationEntryPointDto entryPoint)
        {
            return GetMetadataRepository().GetViewSize(entryPoint);
        }

        public UiKey GetEntryPointViewFactoryKey(DesktopShellApplicationEntryPointDto entryPoint)
        {
            return GetMetadataRepository().GetEntryPointViewFactoryKey(entryPoint);
        }

        public System.Collections.Generic.IEnumerable<string> GetApplications(string bundleId)
        {
            return GetMetadataRepository().GetApplications(bundleId);
        }

        public string GetApplicationBundleId(string applicationId)
        {
            return GetMetadataRepository().GetApplicationBundleId(applicationId);
        }

        public TimeSpan GetApplicationShutdownTimeout(string applicationId)
        {
            return GetMetadataRepository().GetApplicationShutdownTimeout(applicationId);
        }

        public void Dispose()
        {
            _subscription.Dispose();
        }

        private void Process(DesktopShellMetadataDto metadata)
        {
            try
            {
                // A throwing factory is caught here rather than reaching Rx, so the subscription
                // stays alive and a later good value can replace the invalid repository.
                var repository = _repositoryFactory.Create(metadata);
                SetMetadataRepository(repository);
            }
            catch (Exception e)
            {
                ProcessError(e);
            }
        }

        /// <summary>
        /// Reached both for a factory failure (stream still live) and for a stream error (stream
        /// ended, so the invalid repository stays for good).
        /// </summary>
        private void ProcessError(Exception error)
        {
            Logger.ErrorFormat("Mission control stopped processing metadata.", error);
            var repository = _invalidRepositoryFactory.Create(error);
            SetMetadataRepository(repository);
        }

        private void SetMetadataRepository(IMetadataRepository repository)
        {
            // The atomic exchange publishes the new reference before the event is set, so any
            // thread woken by Set sees it.
            Interlocked.Exchange(ref _repository, repository);
            _sync.Set();
        }

        private IMetadataRepository GetMetadataRepository()
        {
            // CompareExchange with null for both arguments never changes the field; it is used
            // only as an atomic read.
            var repository = Interlocked.CompareExchange(ref _repository, null, null);
            if (repository is not null)
                return repository;

            // Slow path for callers that arrive before the first value; after Set the second read
            // returns the published repository.
            _sync.Wait();
            return Interlocked.CompareExchange(ref _repository, null, null);
        }
    }
}
