/*
 * Shared base for prerequisite callback contexts. It holds a repository and an instance-context
 * scope, and each value read or provider it hands out goes through that pair. Get and
 * GetValueAsync open the default scope around the repository call. The two GetProvider overloads
 * pass the repository and scope into provider objects that use them later. Derived classes supply
 * the permission, fault and success flags and the failure reason.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Contracts;
using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Core.Prerequisites;

namespace GarlaTro.Core
{
    internal abstract class BasePrerequisiteCallbackContext : IPrerequisiteCallbackContext
    {
        private readonly IPrerequisiteRepository _repository;
        private readonly IInstanceContextScope _contextScope;

        protected BasePrerequisiteCallbackContext( IPrerequisiteRepository repository, IInstanceContextScope contextScope )
        {
            Guard.ArgumentIsNotNull( repository, "repository" );
            Guard.ArgumentIsNotNull( contextScope, "contextScope" );

            _repository = repository;
            _contextScope = contextScope;
        }

        public abstract bool IsPermitted { get; }

        public abstract bool IsFaulted { get; }

        public abstract bool IsSucceeded { get; }

        /// <summary>
        /// Virtual so a derived context can answer from its own store first and fall back here.
        /// </summary>
        public virtual T Get<T>( Prerequisite<T> prerequisite )
        {
            using ( _contextScope.BeginDefaultScope() )
            {
                return _repository.GetValue( prerequisite );
            }
        }

        public Task<T> GetValueAsync<T>( Prerequisite<T> prerequisite )
        {
            // The scope is disposed as soon as the repository returns the task, so it covers only
            // the work done before that return.
            using ( _contextScope.BeginDefaultScope() )
            {
                return _repository.GetValueAsync( prerequisite );
            }
        }

        public abstract Task<Exception> GetFailureReasonAsync();

        public IPrerequisiteValueProvider<T> GetProvider<T>( Prerequisite<T> prerequisite )
        {
            return new PrerequisiteValueProvider<T>( _repository, prerequisite, _contextScope );
        }

        public IKeyedPrerequisiteValueProvider<TKey, TPrerequisite> GetProvider<TKey, TPrerequisite>(
            KeyedPrerequisite<TKey, TPrerequisite> prerequisite )
        {
            return new KeyedPrerequisiteValueProvider<TKey, TPrerequisite>( _repository, prerequisite, _contextScope );
        }
    }
}
