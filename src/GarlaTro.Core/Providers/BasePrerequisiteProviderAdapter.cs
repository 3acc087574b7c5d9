using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using GarlaTro.Contracts.Exceptions;
using GarlaTro.Contracts.Prerequisites;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Scaffolding.Extensions;

namespace GarlaTro.Core.Providers
{
    /// <summary>
    /// Adapter for <see cref="IPrerequisiteProvider"/> on an asynchronous value retrieval
    /// </summary>
    internal abstract class BasePrerequisiteProviderAdapter<TPrerequisite> : IPrerequisiteProviderDecorator
    {
        #region Fields

        /// <summary>
        /// Used only to run the cast continuation when the requested type differs from
        /// TPrerequisite.
        /// </summary>
        private readonly TaskScheduler _backgroundTaskScheduler;

        #endregion

        #region Constructors

        protected BasePrerequisiteProviderAdapter(TaskScheduler backgroundTaskScheduler)
        {
            _backgroundTaskScheduler = backgroundTaskScheduler;
        }

        #endregion

        #region Invokers

        /// <summary>
        /// Implementations may return null or throw; GetValueSafeAsync turns both into a faulted
        /// task, so callers always get a task back.
        /// </summary>
        protected abstract Task<TPrerequisite> GetValueAsync(IPrerequisite prerequisite);

        #endregion

        #region IPrerequisiteProvider

        /// <summary>
        /// This adapter never reports a fault: failures surface through the value task and make
        /// permission false instead.
        /// </summary>
        public bool GetIsFaulted(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            return false;
        }


        public Task<bool> GetIsFaultedAsync(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            return ThreadingExtensions.FalseTask;
        }


        /// <summary>
        /// Performs an asynchronous retrieval from the provider
        /// </summary>
        /// <typeparam name="T">The object type that will be returned</typeparam>
        /// <param name="prerequisite">Object that contains details about the information being requested.</param>
        /// <returns>The retrieved value from the provider.</returns>
        public Task<T> GetValueAsync<T>(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            Task<TPrerequisite> task = GetValueSafeAsync(prerequisite);

            // When T is exactly TPrerequisite the task is returned as is with no continuation;
            // otherwise each result is cast, and a T that the value cannot be cast to faults the
            // returned task with an invalid cast.
            return typeof(T) == typeof(TPrerequisite)
                ? (Task<T>)(object)task
                : task.ContinueSynchronouslyWith(t => (T)(object)t.Result, _backgroundTaskScheduler);
        }


        /// <summary>
        /// Retrieves a specified value from a provider
        /// </summary>
        /// <typeparam name="T">The object type that will be returned</typeparam>
        /// <param name="prerequisite">Object that contains details about the information being requested.</param>
        /// <returns>The retrieved value form the provider.</returns>
        public T GetValue<T>(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            // Blocks on the task; a fault from the provider comes out wrapped in an
            // AggregateException rather than the original exception.
            return (T)(object)GetValueSafeAsync(prerequisite).Result;
        }


        /// <summary>
        /// Observes a retrieval on the provider
        /// </summary>
        /// <typeparam name="T">The object type that will be observed</typeparam>
        /// <param name="prerequisite">Object that contains details about the information being requested.</param>
        /// <returns>The observation of a retrieved value from the provider.</returns>
        public IObservable<T> ObserveValue<T>(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            // A faulted value task becomes an OnError on the sequence; it is not turned into a
            // default value.
            return GetValueSafeAsync(prerequisite).ToObservable().Select(x => (T)(object)x);
        }


        /// <summary>
        /// Performs an asynchronous determination on the provider
        /// </summary>
        /// <param name="prerequisite">Object that contains details about the information being requested.</param>
        /// <returns>The value that determines permission for a given operation.</returns>
        public Task<bool> GetIsPermittedAsync(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            // Faulted or cancelled retrievals yield false rather than a faulted task, so callers
            // of this method never see the provider's exception. The type check uses the provider
            // key's prerequisite type.
            return GetValueSafeAsync(prerequisite).ContinueSynchronouslyWith(task => task.Exception == null && !task.IsCanceled && prerequisite.ToProviderKey().PrerequisiteType.IsAssignableFromInstance(task.Result), _backgroundTaskScheduler);
        }


        /// <summary>
        /// Determines permission for a specified operation.
        /// </summary>
        /// <param name="prerequisite">Object that contains details about the value being determined.</param>
        /// <returns>The value that determines permission for a given operation.</returns>
        public bool GetIsPermitted(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            try
            {
                // Any failure, including the AggregateException from Result, is caught below and
                // reported as not permitted.
                TPrerequisite value = GetValueSafeAsync(prerequisite).Result;

                return prerequisite.PrerequisiteType.IsAssignableFromInstance(value);
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Observes a permission on the provider
        /// </summary>
        /// <param name="prerequisite">Object that contains details about the value being observed.</param>
        /// <returns>The observation of the determination for permission for a given operation.</returns>
        public IObservable<bool> ObservePermission(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            // Errors are swallowed into a single false, unlike ObserveValue, which passes them on.
            return GetValueSafeAsync(prerequisite).ToObservable().Select(x => prerequisite.PrerequisiteType.IsAssignableFromInstance(x)).Catch<bool, Exception>(error => Observable.Return(false));
        }

        /// <summary>
        /// Keeps the exception inside the task so the public members can decide whether to rethrow
        /// it or map it to false.
        /// </summary>
        private Task<TPrerequisite> GetValueSafeAsync(IPrerequisite prerequisite)
        {
            try
            {
                Task<TPrerequisite> task = GetValueAsync(prerequisite);

                if (task == null)
                {
                    // A null task from the provider is treated as a failure for this prerequisite
                    // type.
                    return ThreadingExtensions.FromException<TPrerequisite>(new PrerequisiteProviderException(prerequisite.PrerequisiteType));
                }

                return task;
            }
            catch (Exception error)
            {
                return ThreadingExtensions.FromException<TPrerequisite>(error);
            }
        }

        #endregion
    }
}
