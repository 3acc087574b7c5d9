/*
 * Drives the UI builder from two asynchronous inputs: a stream of metadata batches and a stream of
 * component layouts. The layout stream merges a provider's layouts with layouts pushed through
 * LoadLayoutAsync. The constructor subscribes at once, and MetadataWithLayoutObserver buffers
 * whichever input arrives first. When the other kind first appears, it emits one pair holding
 * everything seen so far; after that, each new value is emitted alone with the other side null.
 * Every emitted value feeds the builder and starts a build, and the first full pair's build
 * completes the task handed out by GetBuildTask.
 */
namespace GarlaTro.UI.Modularity
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using BrariVan.Common;
    using BrariVan.Common.Extensions;
    using BrariVan.Shell.Contracts.Modularity;
    using BrariVan.Shell.Contracts.Modularity.Metadata;
    using BrariVan.Shell.Core.Modularity;
    using System.Reactive.Subjects;
    using System.Reactive.Linq;
    using System.Reactive.Disposables;
    using System.Collections.Concurrent;
    using GarlaTro.UI.Contracts.Modularity;
    using GarlaTro.UI.Contracts.Layout;
    using GarlaTro.Contracts;
    using GarlaTro.Contracts.Metadata;
    using GarlaTro.Contracts.Prerequisites;

    public sealed class UiBuilderDirector : ILayoutController
    {
        private readonly IUiBuilder _builder;
        private readonly IUiRepository _repository;
        private readonly IPrerequisiteValueProvider<IObservable<UiComponentLayout[]>> _uiComponentLayoutProvider;
        private readonly IObservable<IEnumerable<BaseMetadata>> _metadataObservable;
        private readonly IExceptionHandlingStrategy _exceptionHandlingStrategy;
        /// <summary>
        /// Holds the build task started for the first emission carrying both metadata and layout;
        /// only the first pairing or the empty default has both sides non-null, so it is set once.
        /// </summary>
        private readonly TaskCompletionSource<Task> _buildTaskSubjectCompletionSource = new TaskCompletionSource<Task>();
        /// <summary>
        /// Receives layouts passed to LoadLayoutAsync and is merged into the layout stream; the
        /// constructor subscribes before returning, so pushes made after construction reach the
        /// observer.
        /// </summary>
        private readonly Subject<UiComponentLayout[]> _layoutSource = new Subject<UiComponentLayout[]>();
        private readonly TaskFactory _taskFactory;
        private readonly IDisposable _buildDisposable;

        public UiBuilderDirector(
            IUiBuilder builder,
            IUiRepository repository,
            IPrerequisiteValueProvider<IObservable<UiComponentLayout[]>> uiComponentLayoutProvider,
            IObservable<IEnumerable<BaseMetadata>> metadataObservable,
            IExceptionHandlingStrategy exceptionHandlingStrategy,
            TaskScheduler scheduler)
        {
            Guard.ArgumentIsNotNull(builder, nameof(builder));
            Guard.ArgumentIsNotNull(uiComponentLayoutProvider, nameof(uiComponentLayoutProvider));
            Guard.ArgumentIsNotNull(metadataObservable, nameof(metadataObservable));
            Guard.ArgumentIsNotNull(scheduler, nameof(scheduler));
            Guard.ArgumentIsNotNull(exceptionHandlingStrategy, nameof(exceptionHandlingStrategy));
            Guard.ArgumentIsNotNull(repository, nameof(repository));

            _builder = builder;
            _repository = repository;
            _uiComponentLayoutProvider = uiComponentLayoutProvider;
            _metadataObservable = metadataObservable;
            _exceptionHandlingStrategy = exceptionHandlingStrategy;
            _taskFactory = new TaskFactory(scheduler);

            // Subscribing here starts pairing and building during construction; the subscription
            // is kept in _buildDisposable.
            _buildDisposable = BuildAsync();
        }

        public Task<UiComponentLayout[]> GetLayoutAsync()
        {
            // The continuation runs on the scheduler given to the constructor and copies the
            // repository's sequence into an array.
            return _repository.GetLayoutAsync().ContinueWith(task => task.Result.ToArray(), _taskFactory.Scheduler);
        }

        public Task<UiComponentLayout> GetLayoutByIdAsync(UiKey componentId)
        {
            return _repository.GetLayoutByIdAsync(componentId);
        }

        public Task LoadLayoutAsync(UiComponentLayout[] components)
        {
            Guard.ArgumentIsNotNull(components, nameof(components));

            // Pushes the layout synchronously into the merged stream, so once metadata has been
            // seen the subscriber adds these layouts and starts a build before the builder's build
            // task is returned here.
            _layoutSource.OnNext(components);
            return _builder.BuildAsync();
        }

        public Task GetBuildTask()
        {
            // Unwrap turns the stored Task<Task> into a task that finishes when the first full
            // build does, so callers asking before pairing simply wait.
            return _buildTaskSubjectCompletionSource.Task.Unwrap(_taskFactory.Scheduler);
        }

        private IDisposable BuildAsync() => Observable
            .Catch(GetLayoutMetadataObservable(), (Exception ex) =>
            {
                // If the strategy returns instead of rethrowing, the error ends the sequence
                // empty; DefaultIfEmpty then still emits an empty pair when nothing came before,
                // so a build runs and GetBuildTask completes.
                _exceptionHandlingStrategy.HandleOrRethrow(ex);
                return Observable.Empty<MetadataWithLayout>();
            })
            .DefaultIfEmpty(new MetadataWithLayout(Enumerable.Empty<BaseMetadata>(), Enumerable.Empty<UiComponentLayout>()))
            .Subscribe(metadataWithLayout =>
            {
                // Null marks the side that did not change: after pairing, a new metadata batch C
                // arrives as (C, null), so only components are added before rebuilding.
                if (metadataWithLayout.Batch != null)
                {
                    ReadMetadata(metadataWithLayout.Batch);
                }

                if (metadataWithLayout.Layout != null)
                {
                    ReadLayout(metadataWithLayout.Layout);
                }

                var buildTask = _builder.BuildAsync();

                if (metadataWithLayout.Batch != null
                    && metadataWithLayout.Layout != null)
                {
                    _buildTaskSubjectCompletionSource.SetResult(buildTask);
                }
            });

        private IObservable<MetadataWithLayout> GetLayoutMetadataObservable() => Observable.Create<MetadataWithLayout>(observer =>
        {
            // Both source subscriptions go into cd, which the observer disposes on error or once
            // both sources have completed.
            var cd = new CompositeDisposable();
            var resultObserver = new MetadataWithLayoutObserver(observer, cd);

            // ReSharper disable once AccessToDisposedClosure
            cd.Add(_metadataObservable.Subscribe(resultObserver));
            // ReSharper disable once AccessToDisposedClosure
            cd.Add(ReadLayoutAsync().Subscribe(resultObserver));

            return cd;
        });

        /// <summary>
        /// GetAsync yields a task producing the provider's layout observable; ToObservable makes it
        /// a one-item sequence and SelectMany flattens it into layout arrays.
        /// </summary>
        private IObservable<UiComponentLayout[]> ReadLayoutAsync() => Observable.Merge(
            _uiComponentLayoutProvider
                .GetAsync()
                .ToObservable(_taskFactory.Scheduler)
                    .SelectMany(item => item),
            _layoutSource);

        private void ReadMetadata(IEnumerable<BaseMetadata> metadata)
        {
            foreach (var item in metadata)
            {
                // Only ComponentMetadata entries reach the builder; other BaseMetadata kinds are
                // skipped.
                if (item is ComponentMetadata componentMetadata)
                {
                    _builder.AddComponent(componentMetadata);
                }
            }
        }

        private void ReadLayout(IEnumerable<UiComponentLayout> layout)
        {
            foreach (var item in layout)
            {
                _builder.AddComponentLayout(item);
            }
        }

        private sealed class MetadataWithLayout
        {
            private readonly IEnumerable<BaseMetadata> _batch;
            private readonly IEnumerable<UiComponentLayout> _layout;

            public MetadataWithLayout(IEnumerable<BaseMetadata> batch, IEnumerable<UiComponentLayout> layout)
            {
                _batch = batch;
                _layout = layout;
            }

            public IEnumerable<BaseMetadata> Batch => _batch;
            public IEnumerable<UiComponentLayout> Layout => _layout;
        }

        /// <summary>
        /// Pairs the two streams under _sync because they may push from different threads, so each
        /// OnNext chooses to buffer or emit and updates its flag as one step.
        /// </summary>
        private class MetadataWithLayoutObserver : IObserver<IEnumerable<BaseMetadata>>, IObserver<UiComponentLayout[]>
        {
            private readonly IObserver<MetadataWithLayout> _resultObserver;
            private readonly IDisposable _combinedDisposable;
            private bool _hasMetadata;
            private bool _hasLayout;
            private readonly object _sync = new object();
            /// <summary>
            /// Batches seen before any layout, flattened into one array at the first pairing;
            /// layouts seen before any metadata are buffered alike.
            /// </summary>
            private readonly List<IEnumerable<BaseMetadata>> _observedMetadata = new List<IEnumerable<BaseMetadata>>();
            private readonly List<IEnumerable<UiComponentLayout>> _observedLayout = new List<IEnumerable<UiComponentLayout>>();
            private volatile bool _metadataCompleted;
            private volatile bool _layoutCompleted;


            public MetadataWithLayoutObserver(
                IObserver<MetadataWithLayout> resultObserver,
                IDisposable combinedDisposable)
            {
                _resultObserver = resultObserver;
                _combinedDisposable = combinedDisposable;
            }

            void IObserver<IEnumerable<BaseMetadata>>.OnNext(IEnumerable<BaseMetadata> value)
            {
                MetadataWithLayout result = null;

                lock (_sync)
                {
                    // Example: batches A and B arrive before any layout and are buffered; when
                    // layout L arrives the layout side emits (A+B, L). If layouts came first, this
                    // batch is paired with all buffered layouts instead.
                    if (_hasLayout == false)
                    {
                        _observedMetadata.Add(value);
                    }
                    else if (_hasMetadata == false)
                    {
                        result = new MetadataWithLayout(value, _observedLayout
                            .SelectMany(i => i)
                            .ToArray());
                    }
                    else
                    {
                        result = new MetadataWithLayout(value, null);
                    }

                    _hasMetadata = true;

                    // OnNext is called inside the lock, so the builder gets one result at a time
                    // and in the order the results were paired.
                    if (result != null)
                    {
                        _resultObserver.OnNext(result);
                    }
                }
            }

            void IObserver<UiComponentLayout[]>.OnNext(UiComponentLayout[] value)
            {
                MetadataWithLayout result = null;
                lock (_sync)
                {
                    if (_hasMetadata == false)
                    {
                        _observedLayout.Add(value);
                    }
                    else if (_hasLayout == false)
                    {
                        result = new MetadataWithLayout(_observedMetadata
                            .SelectMany(i => i)
                            .ToArray(), value);
                    }
                    else
                    {
                        result = new MetadataWithLayout(null, value);
                    }

                    _hasLayout = true;

                    if (result != null)
                    {
                        _resultObserver.OnNext(result);
                    }
                }
            }

            public void OnError(Exception error)
            {
                // Disposing first detaches from both sources so no further values follow the
                // error.
                _combinedDisposable.Dispose();
                _resultObserver.OnError(error);
            }

            void IObserver<IEnumerable<BaseMetadata>>.OnCompleted()
            {
                lock (_sync)
                {
                    _metadataCompleted = true;
                }

                // Completion is forwarded only when both sources have completed, and the
                // subscriptions are then disposed.
                if (_metadataCompleted && _layoutCompleted)
                {
                    _combinedDisposable.Dispose();
                    _resultObserver.OnCompleted();
                }
            }

            void IObserver<UiComponentLayout[]>.OnCompleted()
            {
                lock (_sync)
                {
                    _layoutCompleted = true;
                }

                if (_metadataCompleted && _layoutCompleted)
                {
                    _combinedDisposable.Dispose();
                    _resultObserver.OnCompleted();
                }
            }
        }
    }
}
