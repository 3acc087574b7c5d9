using BrariVan.Shell.Core.Modularity;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.UI.Layout
{
    using System;
    using System.Linq;
    using System.Reactive.Subjects;
    using BrariVan.Common;
    using BrariVan.Common.Extensions;
    using System.Reactive.Linq;
    using System.Reactive.Disposables;
    using System.Threading.Tasks;
    using System.Reactive.Concurrency;

    /// <summary>
    /// Collects observable of layouts (e.g. from layout files) to a single observable.
    /// </summary>
    internal class UiLayoutCollectionMerger : ISyncPrerequisiteProvider<IObservable<UiComponentLayout[]>>
    {
        /// <summary>
        /// Providers to collect from.
        /// </summary>
        private readonly IObservable<UiComponentLayout[]>[] _layoutProviders;

        /// <summary>
        /// Provides a one-time event when ui builder completes building.
        /// </summary>
        private readonly IPrerequisiteValueProvider<Nothing> _uiBuidlingEventProvider;

        /// <summary>
        /// Observable layout to push collected values with.
        /// </summary>
        private readonly ISubject<UiComponentLayout[]> _layoutObservable = new ReplaySubject<UiComponentLayout[]>(ImmediateScheduler.Instance);
        
        /// <summary>
        /// The background task factory for event passing.
        /// </summary>
        private readonly TaskFactory _backgroundTaskFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="UiLayoutCollectionMerger"/> class.
        /// </summary>
        /// <param name="layoutProviders">
        /// Providers to collect from.
        /// </param>
        /// <param name="uiBuidlingEventProvider">
        /// Provides a one-time event when ui builder completes building.
        /// </param>
        /// <param name="backgroundTaskFactory">
        /// The background task factory for event passing.
        /// </param>
        public UiLayoutCollectionMerger(
            IObservable<UiComponentLayout[]>[] layoutProviders,
            IPrerequisiteValueProvider<Nothing> uiBuidlingEventProvider,
            TaskFactory backgroundTaskFactory)
        {
            Guard.ArgumentIsNotNull(layoutProviders, nameof(layoutProviders));
            Guard.ArgumentIsNotNull(backgroundTaskFactory, nameof(backgroundTaskFactory));
            Guard.ArgumentIsNotNull(uiBuidlingEventProvider, nameof(uiBuidlingEventProvider));
            this._layoutProviders = layoutProviders;
            this._uiBuidlingEventProvider = uiBuidlingEventProvider;
            this._backgroundTaskFactory = backgroundTaskFactory;
            // Subscribing in the constructor starts the collection immediately. The returned
            // subscription is not kept, so it lives as long as the sources do.
            this.Subscribe();
        }

        /// <inheritdoc />
        public IObservable<UiComponentLayout[]> GetValue(IPrerequisite prerequisite)
        {
            return this._layoutObservable.AsObservable();
        }

        /// <summary>
        /// Subscribes to every provider and collects them into an observable.
        /// </summary>
        /// <returns>
        /// A result <see cref="System.IDisposable"/> instance.
        /// </returns>
        private IDisposable Subscribe()
        {
            // With no providers, one empty array is published and the stream completes. Consumers
            // then get a result instead of waiting for a build event.
            if (this._layoutProviders.Length == 0)
            {
                _layoutObservable.OnNext(new UiComponentLayout[0]);

                _layoutObservable.OnCompleted();

                return Disposable.Empty;
            }

            // All providers are merged, then split at the UI-built event on the background
            // scheduler. Each split group is published as one array.
            return Observable.Merge(this._layoutProviders)
                .SplitByEvent(_uiBuidlingEventProvider.GetAsync(), _backgroundTaskFactory.Scheduler)
                .Select(x => x.ToArray())
                .Subscribe(this._layoutObservable);
        }
    }
}
