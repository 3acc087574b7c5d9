/*
 * Reads metadata from providers on a task factory, passes each item to the repository controller
 * and republishes it on a replay subject. A counter of open work decides when a batch begins and
 * ends. Each StartMetadataBatch handle or ReadMetadataProvider call raises the counter, and
 * disposing the handle or finishing the read lowers it. The first rise starts a batch on the
 * controller and emits a batch-started marker. The fall back to zero, unless the reader is
 * stopped, completes the batch and emits a batch-completed marker. An error the strategy does not
 * handle stops the reader and terminates the subject.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Core
{
    /// <summary>
    /// Queues up metadata batches to ensure that they are processed sequentially
    /// </summary>
    public sealed class MetadataReader : IMetadataReader, IObservable<BaseMetadata>
    {
        private readonly TaskFactory _factory;
        private readonly IExceptionHandlingStrategy _strategy;
        private readonly IPrerequisiteRepositoryController _repositoryController;
        private readonly CancellationTokenSource _tokenSource;
        /// <summary>
        /// Replays every item to late subscribers, delivering on the scheduler passed to the
        /// constructor.
        /// </summary>
        private readonly ReplaySubject<BaseMetadata> _metadataSubject;
        /// <summary>
        /// Number of open batch handles plus running provider reads; changed only through
        /// Interlocked.
        /// </summary>
        private int _handles;


        public MetadataReader( IExceptionHandlingStrategy strategy, IPrerequisiteRepositoryController repositoryController, TaskScheduler scheduler )
            : this( strategy, repositoryController, scheduler, Scheduler.Immediate )
        {
        }

        public MetadataReader(
            IExceptionHandlingStrategy strategy,
            IPrerequisiteRepositoryController repositoryController,
            TaskScheduler taskScheduler,
            IScheduler scheduler )
        {
            Guard.ArgumentIsNotNull( taskScheduler, "taskScheduler" );
            Guard.ArgumentIsNotNull( strategy, "strategy" );
            Guard.ArgumentIsNotNull( scheduler, "scheduler" );

            _strategy = strategy;
            _repositoryController = repositoryController;
            _tokenSource = new CancellationTokenSource();
            _metadataSubject = new ReplaySubject<BaseMetadata>( scheduler );
            // Every task this factory starts carries the cancellation token, so decrements and
            // reads that have not begun when Stop runs are canceled instead of run.
            _factory = new TaskFactory(
                _tokenSource.Token,
                TaskCreationOptions.None,
                TaskContinuationOptions.None,
                taskScheduler );
        }

        public bool IsStopped
        {
            get { return _tokenSource.IsCancellationRequested; }
        }

        public IDisposable StartMetadataBatch()
        {
            IncrementHandles();

            return Disposable.Create(
                () =>
                {
                    // The decrement is queued on the factory rather than run inline, so batch
                    // completion from a handle happens on the factory's scheduler.
                    _factory.StartNew(
                    DecrementHandles );
                } );
        }

        public Task<IEnumerable<BaseMetadata>> ReadMetadataProvider( IMetadataProvider metadataProvider )
        {
            Guard.ArgumentIsNotNull( metadataProvider, "metadataProvider" );

            IncrementHandles();
            Task<IEnumerable<BaseMetadata>> metadataProviderTask =
                _factory.StartNew(
                    () =>
                    {
                        // The provider's sequence is copied into a list once, so a lazy
                        // GetMetadata runs on the factory and the caller receives exactly the
                        // items that were processed.
                        var result = new List<BaseMetadata>( metadataProvider.GetMetadata() );
                        foreach ( BaseMetadata metadata in result )
                        {
                            HandleMetadata( metadata );
                        }

                        DecrementHandles();
                        return (IEnumerable<BaseMetadata>) result;
                    } );

            // If the read throws, its own DecrementHandles is skipped; the fault continuation
            // reports each error and performs that decrement instead.
            HandleTaskError( metadataProviderTask );

            return metadataProviderTask;
        }


        public IDisposable Subscribe( IObserver<BaseMetadata> observer )
        {
            Guard.ArgumentIsNotNull( observer, "observer" );
            return _metadataSubject.Subscribe( observer );
        }

        public void Stop()
        {
            _tokenSource.Cancel();
            _repositoryController.Stop();
        }

        private void HandleMetadata( BaseMetadata metadata )
        {
            try
            {
                // If the controller throws, the item is not published to subscribers and the error
                // goes to the strategy.
                _repositoryController.ProcessMetadata( metadata );
                _metadataSubject.OnNext( metadata );
            }
            catch ( Exception exception )
            {
                HandleError( exception );
            }
        }

        private void HandleTaskError( Task metadataProviderTask )
        {
            metadataProviderTask.ContinueWhenFaulted(
                task =>
                {
                    if ( task.Exception != null )
                    {
                        AggregateException flat = task.Exception.Flatten();
                        foreach ( Exception exception in flat.InnerExceptions )
                        {
                            HandleError( exception );
                        }
                    }

                    DecrementHandles();
                },
                _factory );
        }

        private void HandleError( Exception error )
        {
            // A strategy returning false is fatal: the reader stops and the subject ends with the
            // error, after which it delivers nothing further.
            bool handled = _strategy.HandleError( error );
            if ( !handled )
            {
                Stop();
                _metadataSubject.OnError( error );
            }
        }

        private void IncrementHandles()
        {
            // Only the change from zero to one starts a batch; the lock keeps start and completion
            // notifications from interleaving.
            if ( Interlocked.Increment( ref _handles ) == 1 )
            {
                lock ( _metadataSubject )
                {
                    OnMetadataBatchStarted();
                }
            }
        }

        private void DecrementHandles()
        {
            if ( Interlocked.Decrement( ref _handles ) == 0 && !IsStopped )
            {
                lock ( _metadataSubject )
                {
                    // Rechecked under the lock because another thread may raise the counter after
                    // the decrement. Example: the counter drops to 0, then a new read raises it to
                    // 1 before this lock is taken, and the batch is left open.
                    if ( _handles == 0 )
                    {
                        OnMetadataBatchCompleted();
                    }
                }
            }
        }

        private void OnMetadataBatchStarted()
        {
            _repositoryController.StartNewMetadataBatch();
            _metadataSubject.OnNext( new BatchStartedMetadata() );
        }

        private void OnMetadataBatchCompleted()
        {
            _repositoryController.CompleteMetadataBatch();
            _metadataSubject.OnNext( new BatchCompletedMetadata() );
        }
    }
}
