using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using GarlaTro.Contracts.Prerequisites;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Scaffolding.Extensions;

namespace GarlaTro.Core.Providers
{
    /// <summary>
    /// Adapter for <see cref="IPrerequisiteProvider"/> on a synchronous value retrieval
    /// </summary>
    internal abstract class BaseSyncPrerequisiteProviderAdapter<TPrerequisite> : IPrerequisiteProviderDecorator
    {
        #region Abstract members

        /// <summary>
        /// Exceptions from here are turned into false by the permission members, and into faulted
        /// results by the value members.
        /// </summary>
        protected abstract TPrerequisite GetValue(IPrerequisite prerequisite);


        #endregion


        #region IPrerequisiteProvider

        /// <summary>
        /// Always false: this adapter reports failures through permission and value results, never
        /// as a fault.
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
        /// Asynchronously determines permission for a specified operation.
        /// </summary>
        /// <param name="prerequisite">Object that contains details about the value being determined.</param>
        /// <returns>The value that determines permission for a given operation.</returns>
        public Task<bool> GetIsPermittedAsync(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            try
            {
                // Blocks the calling thread, since the whole lookup is synchronous; the task
                // returned is already complete.
                return GetIsPermitted(prerequisite) ? ThreadingExtensions.TrueTask : ThreadingExtensions.FalseTask;
            }
            catch
            {
                return ThreadingExtensions.FalseTask;
            }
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
                TPrerequisite value = GetValue(prerequisite);

                // Permission means the value is an instance of the key's prerequisite type, so a
                // null or wrongly typed value gives false.
                return prerequisite.ToProviderKey().PrerequisiteType.IsAssignableFromInstance(value);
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

            try
            {
                return Observable.Return(GetIsPermitted(prerequisite));
            }
            catch
            {
                return Observable.Return(false);
            }
        }

        /// <summary>
        /// Performs an asynchronous retrieval from the provider
        /// </summary>
        /// <param name="prerequisite">Object that contains details about the prerequisite being requested.</param>
        /// <returns>The retrieved value form the provider.</returns>
        public Task<T> GetValueAsync<T>(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            try
            {
                // A cast failure to T, or a provider exception, comes back as a faulted task
                // instead of being thrown.
                return GetValue<T>(prerequisite).FromValue();
            }
            catch (Exception error)
            {
                return error.FromException<T>();
            }
        }


        /// <summary>
        /// Retrieves a specified value from a provider
        /// </summary>
        /// <param name="prerequisite">Object that contains details about the value being requested.</param>
        /// <returns>The retrieved value form the provider.</returns>
        public T GetValue<T>(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            // Exceptions from the provider and cast failures are thrown straight to the caller;
            // this is the one value member that does not catch them.
            return (T)(object)GetValue(prerequisite);
        }


        /// <summary>
        /// Observes a retrieval on the provider
        /// </summary>
        /// <param name="prerequisite">Object that contains details about the value being observed.</param>
        /// <returns>The observation of the retrieved value from the provider.</returns>
        public IObservable<T> ObserveValue<T>(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            try
            {
                // The value is fetched right away when the observable is created, not when it is
                // subscribed to.
                return Observable.Return(GetValue<T>(prerequisite));
            }
            catch (Exception error)
            {
                return Observable.Throw<T>(error);
            }
        }

        #endregion
    }
}
