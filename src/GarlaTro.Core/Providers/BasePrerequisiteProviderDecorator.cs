/*
 * Forwards every provider call unchanged to the inner provider given at construction. Each member
 * is virtual, so a subclass overrides only the calls it needs to change and reaches the wrapped
 * provider through Inner.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using GarlaTro.Contracts.Prerequisites;
using BrariVan.Common;

namespace GarlaTro.Core.Providers
{
    /// <summary>
    /// Abstract decorator of <see cref="IPrerequisiteProvider"/>
    /// </summary>
    internal abstract class BasePrerequisiteProviderDecorator : IPrerequisiteProviderDecorator
    {
        private readonly IPrerequisiteProviderDecorator _inner;


        protected BasePrerequisiteProviderDecorator(IPrerequisiteProviderDecorator inner)
        {
            // Rejecting a null inner here means no forwarding method below has to check for null.
            Guard.ArgumentIsNotNull(inner, "inner");

            _inner = inner;
        }


        /// <summary>
        /// Lets subclasses call the wrapped provider directly, for example to fall back to it after
        /// handling a call themselves.
        /// </summary>
        protected IPrerequisiteProviderDecorator Inner
        {
            get { return _inner; }
        }


        public virtual bool GetIsFaulted(BasePrerequisite prerequisite)
        {
            return _inner.GetIsFaulted(prerequisite);
        }


        public virtual Task<bool> GetIsFaultedAsync(BasePrerequisite prerequisite)
        {
            return _inner.GetIsFaultedAsync(prerequisite);
        }


        public virtual Task<bool> GetIsPermittedAsync(BasePrerequisite prerequisite)
        {
            return _inner.GetIsPermittedAsync(prerequisite);
        }


        public virtual bool GetIsPermitted(BasePrerequisite prerequisite)
        {
            return _inner.GetIsPermitted(prerequisite);
        }


        public virtual IObservable<bool> ObservePermission(BasePrerequisite prerequisite)
        {
            return _inner.ObservePermission(prerequisite);
        }


        public virtual Task<T> GetValueAsync<T>(BasePrerequisite prerequisite)
        {
            return _inner.GetValueAsync<T>(prerequisite);
        }


        public virtual T GetValue<T>(BasePrerequisite prerequisite)
        {
            return _inner.GetValue<T>(prerequisite);
        }


        public virtual IObservable<T> ObserveValue<T>(BasePrerequisite prerequisite)
        {
            return _inner.ObserveValue<T>(prerequisite);
        }
    }
}
