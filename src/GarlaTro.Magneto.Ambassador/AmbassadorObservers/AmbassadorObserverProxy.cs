/*
 * Stands in for an IAmbassadorObserver that is supplied later, holding each call until the real
 * observer arrives. TrySetInstance or TrySetError completes the shared TaskCompletionSource once.
 * Every API method goes through ExecuteAsync, which calls the observer directly once it is known
 * and otherwise chains the call as a continuation on the given scheduler.
 */
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.Ambassador.Contracts.ProgressNofification;

namespace GarlaTro.Magneto.Ambassador.AmbassadorObservers
{
    internal sealed class AmbassadorObserverProxy : IAmbassadorObserver
    {
        private readonly TaskScheduler _scheduler;
        /// <summary>
        /// Holds the one observer. Its task stays pending until TrySetInstance or TrySetError, and
        /// all waiting calls resume from it.
        /// </summary>
        private readonly TaskCompletionSource<IAmbassadorObserver> _observerSource = new TaskCompletionSource<IAmbassadorObserver>();

        public AmbassadorObserverProxy(TaskScheduler scheduler)
        {
            Guard.ArgumentIsNotNull(scheduler, nameof(scheduler));
            this._scheduler = scheduler;
        }

        public bool TrySetInstance(IAmbassadorObserver observer)
        {
            Guard.ArgumentIsNotNull(observer, nameof(observer));
            // Returns false if an instance or an error was already set, and the first outcome
            // stays in place.
            return this._observerSource.TrySetResult(observer);
        }

        public bool TrySetError(InvalidOperationException error)
        {
            Guard.ArgumentIsNotNull(error, nameof(error));
            // After an error, every pending and later call fails instead of reaching an observer.
            return this._observerSource.TrySetException(error);
        }

        //------------- API ------------------

        public Task OnOpenComponentAsync(IAmbassadorComponentDescriptor descriptor)
        {
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));
            return ExecuteAsync(observer => observer.OnOpenComponentAsync(descriptor));
        }

        public Task<bool> OnOpenWindowComponentAsync(IAmbassadorWindowComponentDescriptor descriptor)
        {
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));
            return ExecuteAsync(observer => observer.OnOpenWindowComponentAsync(descriptor));
        }

        public Task OnCloseComponentAsync(UiKey componentKey)
        {
            return ExecuteAsync(observer => observer.OnCloseComponentAsync(componentKey));
        }

        public Task OnSaveAndClose(UiKey[] entryPointInstanceIdContext)
        {
            return ExecuteAsync(observer => observer.OnSaveAndClose(entryPointInstanceIdContext));
        }

        public Task<ComponentRelatedApplicationGroupDescriptor[]> OnGetRelatedApplications(IAmbassadorComponentDescriptor descriptor)
        {
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));
            return ExecuteAsync(observer => observer.OnGetRelatedApplications(descriptor));
        }

        public Task OnRelatedApplicationLaunch(string applicationIdentifier)
        {
            Guard.ArgumentIsNotEmpty(applicationIdentifier, nameof(applicationIdentifier));
            return ExecuteAsync(observer => observer.OnRelatedApplicationLaunch(applicationIdentifier));
        }

        public IObservable<BaseNotification<ApplicationEntryPointInstanceDescriptor, ProgressReport>> OnGetEntryPointProgressNotifications()
        {
            // A subscriber can subscribe before the observer exists; SelectMany switches to the
            // observer's own stream once it is set.
            return this._observerSource.Task.ToObservable(this._scheduler).SelectMany(x => x.OnGetEntryPointProgressNotifications());
        }

        private Task<T> ExecuteAsync<T>(Func<IAmbassadorObserver, Task<T>> function)
        {
            // Fast path: once the observer is set, it is called synchronously with no scheduler
            // hop. A source that holds an error falls through to the continuation.
            if (this._observerSource.Task.Status == TaskStatus.RanToCompletion)
            {
                return function(this._observerSource.Task.Result);
            }

            return this._observerSource
                    .Task
                    .ContinueWith(task => function(task.Result), this._scheduler)
                    .Unwrap(this._scheduler);
        }

        /// <summary>
        /// Non-generic twin of the overload above, for calls with no result.
        /// </summary>
        private Task ExecuteAsync(Func<IAmbassadorObserver, Task> function)
        {
            if (this._observerSource.Task.Status == TaskStatus.RanToCompletion)
            {
                return function(this._observerSource.Task.Result);
            }

            return this._observerSource
                    .Task
                    .ContinueWith(task => function(task.Result), this._scheduler)
                    .Unwrap(this._scheduler);
        }
    }
}
