/*
 * Wraps a prerequisite repository so that value reads, permission queries and callback-context
 * requests run inside the default scope of a given instance-context scope. Each such call opens
 * the scope, forwards to the inner repository and disposes the scope on return. For calls
 * returning a task or an observable, the scope therefore covers only the synchronous part of the
 * inner call.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Contracts;
using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Core
{
    /// <summary>
    /// Decorates a <see cref="IPrerequisiteRepository"/> to begin the specified <see cref="IInstanceContextScope"/> before sending calls to the inner repository
    /// </summary>
    internal sealed class ContextPrerequisiteRepositoryDecorator : IPrerequisiteRepository
    {
        private readonly IPrerequisiteRepository _repository;
        private readonly IInstanceContextScope _contextScope;


        public ContextPrerequisiteRepositoryDecorator( IPrerequisiteRepository repository, IInstanceContextScope contextScope )
        {
            Guard.ArgumentIsNotNull( repository, "repository" );
            Guard.ArgumentIsNotNull( contextScope, "contextScope" );

            _repository = repository;
            _contextScope = contextScope;
        }

        /// <summary>
        /// Registration is checked without opening the scope.
        /// </summary>
        public bool IsRegistered( BasePrerequisite prerequisite )
        {
            return _repository.IsRegistered( prerequisite );
        }

        public Task<bool> GetIsPermittedAsync( BasePrerequisiteExpression expression )
        {
            using ( _contextScope.BeginDefaultScope() )
            {
                return _repository.GetIsPermittedAsync( expression );
            }
        }

        public bool GetIsPermitted( BasePrerequisiteExpression expression )
        {
            using ( _contextScope.BeginDefaultScope() )
            {
                return _repository.GetIsPermitted( expression );
            }
        }

        public IObservable<bool> ObservePermission( BasePrerequisiteExpression expression )
        {
            // The scope is already disposed by the time a subscriber attaches, so work done at
            // subscription does not run inside it.
            using ( _contextScope.BeginDefaultScope() )
            {
                return _repository.ObservePermission( expression );
            }
        }

        public Task<bool> GetIsFaultedAsync( BasePrerequisiteExpression expression )
        {
            // Fault check must work irrespective of instance context
            return _repository.GetIsFaultedAsync( expression );
        }

        public Task<T> GetValueAsync<T>( Prerequisite<T> prerequisite )
        {
            using( _contextScope.BeginDefaultScope() )
            {
                return _repository.GetValueAsync( prerequisite );
            }
        }

        public T GetValue<T>( Prerequisite<T> prerequisite )
        {
            using( _contextScope.BeginDefaultScope() )
            {
                return _repository.GetValue( prerequisite );
            }
        }

        public Task<IPrerequisiteCallbackContext> GetCallbackContextAsync( PrerequisiteMetadata metadata )
        {
            using( _contextScope.BeginDefaultScope() )
            {
                return _repository.GetCallbackContextAsync( metadata );
            }
        }

        /// <summary>
        /// Wraps the inner repository rather than this decorator, so decorators never stack: the
        /// new scope replaces the current one instead of being opened inside it.
        /// </summary>
        public IPrerequisiteRepository CreateContextRepository( IInstanceContextScope instanceContextScope )
        {
            return new ContextPrerequisiteRepositoryDecorator(
                _repository,
                instanceContextScope );
        }
    }
}
