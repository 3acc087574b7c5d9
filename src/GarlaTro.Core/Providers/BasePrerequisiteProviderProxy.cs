/*
 * Routes every provider call either to an aggregator or, once that is gone, to abstract Impl
 * methods, and collects providers that arrive as tasks. Complete and the continuations of
 * registered provider tasks work together: completion runs after Complete has entered the latch
 * and no registration is still pending, whichever happens last. Completion calls OnComplete,
 * atomically clears the aggregator and hands this proxy to it through Apply. From then on each
 * call goes to the Impl methods. The untyped GetValueAsync picks a cached invoker for the
 * prerequisite's type to reach the generic overload.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using GarlaTro.Contracts.Prerequisites;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Common.Threading;

namespace GarlaTro.Core.Providers
{
    internal abstract class BasePrerequisiteProviderProxy : IPrerequisiteProviderDecoratorProxy
    {
        #region Invokers

        /// <summary>
        /// Lets a runtime Type select a generic GetValueAsync&lt;T&gt; call without reflection on
        /// each request; only the creation of an invoker uses reflection.
        /// </summary>
        private interface IPrerequisiteValueInvoker
        {
            Task GetValueAsync(BasePrerequisiteProviderProxy owner, BasePrerequisite prerequisite);
        }


        private sealed class PrerequisiteValueInvoker<T> : IPrerequisiteValueInvoker
        {
            public Task GetValueAsync(BasePrerequisiteProviderProxy owner, BasePrerequisite prerequisite)
            {
                return owner.GetValueAsync<T>(prerequisite);
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Static, so one invoker per prerequisite type is shared by every proxy instance and
        /// thread.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, IPrerequisiteValueInvoker> Invokers = new ConcurrentDictionary<Type, IPrerequisiteValueInvoker>();


        private readonly Latch _completedLatch = new Latch();
        private readonly TaskFactory _taskFactory;

        /// <summary>
        /// May be null from construction, in which case every call goes straight to the Impl
        /// methods; it is also set to null by Completed.
        /// </summary>
        private IPrerequisiteProviderAggregator _aggregator;

        /// <summary>
        /// Count of provider tasks whose continuation has not yet run; completion waits until it is
        /// back at zero.
        /// </summary>
        private int _registeringProviders;

        #endregion

        #region Constructors

        protected BasePrerequisiteProviderProxy(TaskFactory taskFactory, IPrerequisiteProviderAggregator aggregator)
        {
            Guard.ArgumentIsNotNull(taskFactory, "taskFactory");

            _taskFactory = taskFactory;
            _aggregator = aggregator;
        }

        #endregion

        #region Properties

        public bool IsCompleted
        {
            get { return _completedLatch.IsClosed; }
        }


        protected TaskFactory TaskFactory
        {
            get { return _taskFactory; }
        }


        private bool IsRegisteringProviders
        {
            // CompareExchange with equal comparand and value never changes the field; it is used
            // only as an atomic read of the counter.
            get { return Interlocked.CompareExchange(ref _registeringProviders, -1, -1) != 0; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Only acts when TryEnter succeeds. If registrations are still pending, completion is left
        /// to the continuation that brings the counter to zero.
        /// </summary>
        public void Complete()
        {
            if (_completedLatch.TryEnter())
            {
                if (!IsRegisteringProviders)
                {
                    Completed();
                }
            }
        }


        public void RegisterProviderTask(Task<IPrerequisiteProviderDecorator> providerTask)
        {
            Guard.ArgumentIsNotNull(providerTask, "providerTask");

            // Tasks registered after completion are ignored: they are neither counted nor
            // registered.
            if (IsCompleted)
            {
                return;
            }

            // Counted before the continuation is attached, so a Complete call made while the task
            // is still running sees the pending registration and does not complete early.
            Interlocked.Increment(ref _registeringProviders);

            // If providerTask faults or is cancelled, no provider is registered, but the counter
            // is still decremented so Completed can run.
            providerTask.ContinueWith(task =>
            {
                if (task.Status == TaskStatus.RanToCompletion)
                {
                    RegisterProvider(task.Result);
                }

                // The last pending registration completes the proxy only if Complete has already
                // run; otherwise Complete will do it later.
                if (Interlocked.Decrement(ref _registeringProviders) == 0 && IsCompleted)
                {
                    Completed();
                }
            }, TaskFactory);
        }


        protected abstract void RegisterProvider(IPrerequisiteProviderDecorator provider);

        #endregion

        #region IPrerequisiteProvider

        public bool GetIsFaulted(BasePrerequisite prerequisite)
        {
            // Atomic read of the aggregator: CompareExchange with null only replaces null with
            // null. The same read in each method below picks the aggregator until Completed clears
            // it, then the Impl method.
            IPrerequisiteProviderAggregator aggregator = Interlocked.CompareExchange(ref _aggregator, null, null);

            if (aggregator != null)
            {
                return aggregator.GetIsFaulted(prerequisite);
            }

            return GetIsFaultedImpl(prerequisite);
        }


        protected abstract bool GetIsFaultedImpl(BasePrerequisite prerequisite);


        public Task<bool> GetIsFaultedAsync(BasePrerequisite prerequisite)
        {
            IPrerequisiteProviderAggregator aggregator = Interlocked.CompareExchange(ref _aggregator, null, null);

            if (aggregator != null)
            {
                return aggregator.GetIsFaultedAsync(prerequisite);
            }

            return GetIsFaultedImplAsync(prerequisite);
        }


        protected abstract Task<bool> GetIsFaultedImplAsync(BasePrerequisite prerequisite);


        /// <summary>
        /// Performs an asynchronous determination on the provider
        /// </summary>
        /// <param name="prerequisite">Object that contains details about the information being requested.</param>
        /// <returns>The value that determines permission for a given operation.</returns>
        public Task<bool> GetIsPermittedAsync(BasePrerequisite prerequisite)
        {
            IPrerequisiteProviderAggregator aggregator = Interlocked.CompareExchange(ref _aggregator, null, null);

            if (aggregator != null)
            {
                return aggregator.GetIsPermittedAsync(prerequisite);
            }

            return GetIsPermittedImplAsync(prerequisite);
        }


        /// <summary>
        /// Asynchronously determines permission for a specified operation.
        /// </summary>
        /// <param name="prerequisite">Object that contains details about the value being determined.</param>
        /// <returns>The value that determines permission for a given operation.</returns>
        protected abstract Task<bool> GetIsPermittedImplAsync(BasePrerequisite prerequisite);


        /// <summary>
        /// Determines permission for a specified operation.
        /// </summary>
        /// <param name="prerequisite">Object that contains details about the value being determined.</param>
        /// <returns>The value that determines permission for a given operation.</returns>
        public bool GetIsPermitted(BasePrerequisite prerequisite)
        {
            IPrerequisiteProviderAggregator aggregator = Interlocked.CompareExchange(ref _aggregator, null, null);

            if (aggregator != null)
            {
                return aggregator.GetIsPermitted(prerequisite);
            }

            return GetIsPermittedImpl(prerequisite);
        }


        protected abstract bool GetIsPermittedImpl(BasePrerequisite prerequisite);


        /// <summary>
        /// Observes a permission on the provider
        /// </summary>
        /// <param name="prerequisite">Object that contains details about the value being observed.</param>
        /// <returns>The observation of the determination for permission for a given operation.</returns>
        public IObservable<bool> ObservePermission(BasePrerequisite prerequisite)
        {
            IPrerequisiteProviderAggregator aggregator = Interlocked.CompareExchange(ref _aggregator, null, null);

            if (aggregator != null)
            {
                return aggregator.ObservePermission(prerequisite);
            }

            return GetObservableIsPermittedImpl(prerequisite);
        }


        protected abstract IObservable<bool> GetObservableIsPermittedImpl(BasePrerequisite prerequisite);


        public Task<T> GetValueAsync<T>(BasePrerequisite prerequisite)
        {
            IPrerequisiteProviderAggregator aggregator = Interlocked.CompareExchange(ref _aggregator, null, null);

            if (aggregator != null)
            {
                return aggregator.GetValueAsync<T>(prerequisite);
            }

            return GetValueImplAsync<T>(prerequisite);
        }


        protected abstract Task<T> GetValueImplAsync<T>(BasePrerequisite prerequisite);


        /// <summary>
        /// Performs an asynchronous retrieval from the provider
        /// </summary>
        /// <param name="prerequisite">Object that contains details about the prerequisite being requested.</param>
        /// <returns>The retrieved value form the provider.</returns>
        public Task GetValueAsync(BasePrerequisite prerequisite)
        {
            // Example: a prerequisite whose PrerequisiteType is string gets a
            // PrerequisiteValueInvoker<string>, which calls GetValueAsync<string> on this proxy
            // and so follows the same aggregator-or-Impl routing.
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            // Under contention GetOrAdd may call CreateInvoker more than once for a type, but only
            // one invoker is stored and returned.
            IPrerequisiteValueInvoker invoker = Invokers.GetOrAdd(prerequisite.PrerequisiteType, CreateInvoker);

            return invoker.GetValueAsync(this, prerequisite);
        }


        public T GetValue<T>(BasePrerequisite prerequisite)
        {
            IPrerequisiteProviderAggregator aggregator = Interlocked.CompareExchange(ref _aggregator, null, null);

            if (aggregator != null)
            {
                return aggregator.GetValue<T>(prerequisite);
            }

            return GetValueImpl<T>(prerequisite);
        }


        protected abstract T GetValueImpl<T>(BasePrerequisite prerequisite);


        public IObservable<T> ObserveValue<T>(BasePrerequisite prerequisite)
        {
            IPrerequisiteProviderAggregator aggregator = Interlocked.CompareExchange(ref _aggregator, null, null);

            if (aggregator != null)
            {
                return aggregator.ObserveValue<T>(prerequisite);
            }

            return GetObservableValueImpl<T>(prerequisite);
        }


        protected abstract IObservable<T> GetObservableValueImpl<T>(BasePrerequisite prerequisite);

        #endregion

        #region Methods

        /// <summary>
        /// Builds the closed generic invoker for the given type through reflection; it runs only
        /// when the cache has no entry for that type.
        /// </summary>
        private static IPrerequisiteValueInvoker CreateInvoker(Type prerequisiteType)
        {
            Type invokerType = typeof(PrerequisiteValueInvoker<>).MakeGenericType(prerequisiteType);
            return (IPrerequisiteValueInvoker)Activator.CreateInstance(invokerType);
        }


        private void Completed()
        {
            // OnComplete runs first, while the aggregator is still set, so calls made during it
            // are still served by the aggregator.
            OnComplete();

            // Exchange takes the aggregator and clears it in one step, so only the caller that
            // gets a non-null value calls Apply, and later calls go to the Impl methods.
            IPrerequisiteProviderAggregator aggregator = Interlocked.Exchange(ref _aggregator, null);

            if (aggregator != null)
            {
                aggregator.Apply(this);
            }
        }


        protected abstract void OnComplete();

        #endregion
    }
}
