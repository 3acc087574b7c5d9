/*
 * Connects progress reports from a remote application entry point to the view models that display
 * its loading state. A view model subscribes through SubscribeProgressObserver, which finds or
 * creates a shared ProgressObsrver keyed by the entry point instance. The remote side then looks
 * up that observer through TryCreate and pushes reports into it, so it only succeeds after a view
 * model has subscribed. Both paths build the key with an empty application key so they match, and
 * the entry is removed once its last subscription is disposed.
 */
namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    using System;
    using System.Collections.Concurrent;
    using System.Reactive.Concurrency;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using Common.Logging;
    using BrariVan.Common;
    using BrariVan.Scaffolding;
    using global::GarlaTro.Magneto.Ambassador.Contracts;
    using global::GarlaTro.Magneto.RemoteTabs.Contracts;
    using global::GarlaTro.Magneto.RemoteTabs.Host.Properties;
    using global::GarlaTro.Magneto.RemoteTabs.Host.ViewModel;

    internal sealed class RemoteViewsProgressObserverFactory :
        IEntryPointInstanceProgressObserverFactory,
        IRemoteViewsProgressObserverFactory
    {
        private static readonly ILog Logger = LogManager.GetLogger<RemoteViewsProgressObserverFactory>();
        private readonly IScheduler _uiScheduler;
        /// <summary>
        /// One observer per entry point instance, shared by every view model subscribed to it;
        /// lookups rely on the descriptor built in TryCreate comparing equal to the one built at
        /// subscription.
        /// </summary>
        private readonly ConcurrentDictionary<ApplicationEntryPointInstanceDescriptor, ProgressObsrver>
            _entryPointToObservers = new ConcurrentDictionary<ApplicationEntryPointInstanceDescriptor, ProgressObsrver>();

        public RemoteViewsProgressObserverFactory(IScheduler uiScheduler)
        {
            Guard.ArgumentIsNotNull(uiScheduler, "uiScheduler");
            this._uiScheduler = uiScheduler;
        }

        public bool TryCreate(ApplicationEntryPointInstanceDescriptor instance, out IObserver<ProgressReport> observer)
        {
            // Blanks the application key so the incoming descriptor matches the key built by
            // ExtractEntryPointInstanceId.
            instance = this.DiscardAppKey(instance);
            ProgressObsrver o;
            // No observer is created here; if no view model has subscribed yet, false is returned
            // and observer is null.
            if (this._entryPointToObservers.TryGetValue(instance, out o))
            {
                Logger.DebugFormat("Discovered notifications observer for entry point {0}", instance);
                observer = o;
                return true;
            }

            Logger.WarnFormat("Notifications observer for entry point {0} not found", instance);
            observer = null;
            return false;
        }

        public IDisposable SubscribeProgressObserver(IRemoteViewVm viewModel, RemoteViewModelState state)
        {
            // A view without a remote application instance has no progress to observe, so an empty
            // disposable is returned.
            if (!state.RemoteAppInstanceId.HasValue)
            {
                return Disposable.Empty;
            }

            var entryPoint = this.ExtractEntryPointInstanceId(state);
            // A fresh candidate is built on every call and is discarded if another observer is
            // already stored for this entry point.
            var observer = new ProgressObsrver(entryPoint.ToString(), this._uiScheduler);
            return this.RegisterObserver(this._entryPointToObservers, entryPoint, viewModel, observer);
        }

        private IDisposable RegisterObserver<TKey>(
            ConcurrentDictionary<TKey, ProgressObsrver> container,
            TKey key,
            IRemoteViewVm viewModel,
            ProgressObsrver obsrver)
        {
            // Retry loop: GetOrAdd may return an observer that a concurrent disposal is removing.
            // After taking its lock, the code checks it is still the stored one, and tries again
            // if not, so a view model is never attached to an observer that has left the
            // dictionary.
            while (true)
            {
                var addedValue = container.GetOrAdd(key, obsrver);
                // Locks the same observer instance that disposal locks, so a subscription cannot
                // be added between the last unsubscribe and the removal of the entry.
                lock (addedValue)
                {
                    container.TryGetValue(key, out ProgressObsrver oldvalue);
                    // Reference comparison: if the entry was removed, oldvalue is null and the
                    // loop retries, and GetOrAdd then stores the new candidate.
                    if (addedValue != oldvalue)
                    {
                        continue;
                    }

                    Logger.DebugFormat("Creating notifications observer for entry point {0}", key);
                    var subscription = addedValue.Subscribe(viewModel);
                    // Disposal undoes one subscription, and when the observer has no subscribers
                    // left it removes the dictionary entry, so the next subscriber starts with a
                    // new observer.
                    var registration = Disposable.Create(() =>
                    {
                        lock (addedValue)
                        {
                            subscription.Dispose();
                            if (!addedValue.HasObservers)
                            {
                                container.TryRemove(key, out ProgressObsrver removedValue);
                            }
                        }

                        Logger.DebugFormat("Destroyed notifications observer for entry point {0}", key);
                    });
                    return registration;
                }
            }
        }

        /// <summary>
        /// Keeps the instance id and entry point but replaces the application key with an empty
        /// string.
        /// </summary>
        private ApplicationEntryPointInstanceDescriptor DiscardAppKey(ApplicationEntryPointInstanceDescriptor descriptor)
        {
            return new ApplicationEntryPointInstanceDescriptor(
                new ApplicationInstanceDescriptor(string.Empty, descriptor.Application.ApplicationInstanceId),
                descriptor.EntryPoint);
        }

        /// <summary>
        /// Builds the key from the state's app instance id, content factory key and window
        /// correlation id (as a string); it requires RemoteAppInstanceId to have a value, which
        /// SubscribeProgressObserver checks.
        /// </summary>
        private ApplicationEntryPointInstanceDescriptor ExtractEntryPointInstanceId(RemoteViewModelState state)
        {
            return new ApplicationEntryPointInstanceDescriptor(
                new ApplicationInstanceDescriptor(string.Empty, state.RemoteAppInstanceId.Value),
                new EntryPointInstanceDescriptor(state.RemoteContentFactoryKey, state.RemoteWindowCorrelationId.ToString()));
        }

        private class ProgressObsrver : IObserver<ProgressReport>
        {
            private readonly string _entityId;
            private readonly IScheduler _uiScheduler;
            /// <summary>
            /// Starts with a Started report for the initializing step, so a view model that
            /// subscribes before any remote report still sees loading. Later subscribers get the
            /// latest report, or only the terminal notification once the subject has completed or
            /// failed.
            /// </summary>
            private readonly
                BehaviorSubject<ProgressReport>
                _subject =
                    new BehaviorSubject<ProgressReport>(
                        new ProgressReport(
                            ProgressKind.Started, Resources.RemoteViewsSerializerInitializingStep));

            public ProgressObsrver(string entityId, IScheduler uiScheduler)
            {
                this._entityId = entityId;
                this._uiScheduler = uiScheduler;
            }

            /// <summary>
            /// Disposal reads this to decide whether the dictionary entry can be removed.
            /// </summary>
            public bool HasObservers => this._subject.HasObservers;

            public void OnNext(ProgressReport value)
            {
                Logger.DebugFormat("Received OnNext notification for entry point {0}. Progress report: {1}", this._entityId, value);
                this._subject.OnNext(value);
            }

            public void OnError(Exception error)
            {
                Logger.DebugFormat(
                    "Received OnError notification for entry point {0}. Error: {1}", this._entityId, error.CreateLogMessage());
                this._subject.OnError(error);
            }

            public void OnCompleted()
            {
                Logger.DebugFormat("Received OnCompleted notification for entry point {0}", this._entityId);
                this._subject.OnCompleted();
            }

            /// <summary>
            /// Notifications are moved to the UI scheduler and then materialized, so values, errors
            /// and completion all reach OnLoadingNotificaiton as notification objects instead of
            /// ending the subscription with an exception.
            /// </summary>
            public IDisposable Subscribe(IRemoteViewVm viewModel)
            {
                return this._subject
                    .ObserveOn(this._uiScheduler)
                    .Materialize()
                    .Subscribe(x => viewModel.ProgressViewModel.OnLoadingNotificaiton(x));
            }
        }
    }
}
