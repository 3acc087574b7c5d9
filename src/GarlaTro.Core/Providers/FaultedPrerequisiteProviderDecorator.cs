/*
 * Stands in for a provider that cannot serve requests: every value request fails with the
 * exception given at construction, permission checks always answer false and fault checks always
 * answer true. The async and observable forms report the failure as a faulted task or an error
 * notification, while GetValue throws the exception directly.
 */
using System;
using System.Diagnostics;
using System.Reactive.Linq;
using System.Threading.Tasks;
using GarlaTro.Contracts.Prerequisites;
using BrariVan.Common;
using BrariVan.Common.Extensions;

namespace GarlaTro.Core.Providers
{
    /// <summary>
    /// <see cref="IPrerequisiteProvider"/> wrapper that returns an exception of the specified type when attempting to retrieve a prerequisite
    /// </summary>
    internal sealed class FaultedPrerequisiteProviderDecorator : IPrerequisiteProviderDecorator
    {
        #region Fields

        private readonly Exception _exception;

        #endregion

        #region Constructors

        public FaultedPrerequisiteProviderDecorator(Exception exception)
        {
            Guard.ArgumentIsNotNull(exception, "exception");

            _exception = exception;
        }

        #endregion

        #region IPrerequisiteProvider

        public Task<T> GetValueAsync<T>(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            // Returns a faulted task instead of throwing, so the caller sees the exception only
            // when awaiting the result.
            return _exception.FromException<T>();
        }


        public bool GetIsFaulted(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            return true;
        }


        public Task<bool> GetIsFaultedAsync(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            return ThreadingExtensions.TrueTask;
        }


        public Task<bool> GetIsPermittedAsync(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            return ThreadingExtensions.FalseTask;
        }


        /// <summary>
        /// Keeps the debugger from stepping into this method, whose only job after the argument
        /// check is to throw.
        /// </summary>
        [DebuggerStepThrough]
        public T GetValue<T>(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            // The same exception instance is thrown on every call.
            throw _exception;
        }

 
        public bool GetIsPermitted(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            return false;
        }

 
        public IObservable<bool> ObservePermission(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            return Observable.Return(false);
        }


        public IObservable<T> ObserveValue<T>(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            // The error is delivered to each subscriber when it subscribes, not when this method
            // is called.
            return Observable.Throw<T>(_exception);
        }

        #endregion
    }
}
