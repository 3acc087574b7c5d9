/*
 * Answers every prerequisite query as if all prerequisites were registered, completed and
 * permitted, and never faulted. Value lookups yield default(T), metadata and lifecycle calls do
 * nothing, and context creation returns this same shared instance. One callback context is built
 * in the private constructor and handed out for every metadata request, so all callers see the
 * same permitted, unfaulted result.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BrariVan.Common.Extensions;
using Common.Logging;
using BrariVan.Scaffolding;

using GarlaTro.Contracts;
using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Core.InstanceContexts;

namespace GarlaTro.Core
{
    /// <summary>
    /// Provides a null implementation of the <see cref="IPrerequisiteRepository"/> interface.
    /// </summary>
    internal sealed class NullPrerequisiteRepository
        : IPrerequisiteRepositoryController
    {
        /// <summary>
        /// Gets a singleton instance of the <see cref="NullPrerequisiteRepository"/> class.
        /// </summary>
        /// <value>
        /// A singleton instance of the <see cref="NullPrerequisiteRepository"/> class.
        /// </value>
        public static readonly NullPrerequisiteRepository Default = new NullPrerequisiteRepository();

        private readonly IPrerequisiteCallbackContext _context;

        private NullPrerequisiteRepository()
        {
            // Passing isPermitted true and isFaulted false makes the context's IsSucceeded true.
            // The failure reason is a task built from a null exception; the task itself is not
            // null, so it passes the constructor's guard.
            _context = new PrerequisiteCallbackContext(this, NullInstanceContextScope.Default, ThreadingExtensions.FromValue<Exception>(null), true, false);
        }

        /// <inheritdoc />
        public bool IsRegistered(BasePrerequisite prerequisite)
        {
            return true;
        }

        /// <inheritdoc />
        public Task<bool> GetIsPermittedAsync(BasePrerequisiteExpression expression)
        {
            return ThreadingExtensions.TrueTask;
        }

        /// <inheritdoc />
        public bool GetIsPermitted(BasePrerequisiteExpression expression)
        {
            return true;
        }

        /// <inheritdoc />
        public IObservable<bool> ObservePermission(BasePrerequisiteExpression expression)
        {
            // Emits a single true and then completes, so subscribers never see the permission
            // change.
            return Observable.Return(true);
        }

        /// <inheritdoc />
        public Task<bool> GetIsFaultedAsync(BasePrerequisiteExpression expression)
        {
            return ThreadingExtensions.FalseTask;
        }

        /// <inheritdoc />
        public Task<T> GetValueAsync<T>(Prerequisite<T> prerequisite)
        {
            // Reference types get null and value types zero, so a Prerequisite<int> yields 0 and
            // callers cannot tell an absent value from a real default.
            return ThreadingExtensions.FromValue<T>(default(T));
        }

        /// <inheritdoc />
        public T GetValue<T>(Prerequisite<T> prerequisite)
        {
            return default(T);
        }

        /// <inheritdoc />
        public Task<IPrerequisiteCallbackContext> GetCallbackContextAsync(PrerequisiteMetadata metadata)
        {
            return ThreadingExtensions.FromValue(_context);
        }

        /// <inheritdoc />
        public IPrerequisiteRepository CreateContextRepository(IInstanceContextScope instanceContextScope)
        {
            // The scope is ignored, so context repositories stay permissive and share the single
            // callback context.
            return this;
        }

        /// <inheritdoc />
        public bool GetIsPrerequisiteProviderCompleted(BasePrerequisite prerequisite)
        {
            return true;
        }

        /// <inheritdoc />
        public void CompletePrerequisiteProvider(BasePrerequisite prerequisite)
        {
        }

        /// <inheritdoc />
        public void Stop()
        {
        }

        /// <inheritdoc />
        public void StartNewMetadataBatch()
        {
        }

        /// <inheritdoc />
        public void CompleteMetadataBatch()
        {
        }

        /// <inheritdoc />
        public void ProcessMetadata(BaseMetadata metadata)
        {
        }

        /// <inheritdoc />
        public Task CloseAsync()
        {
            // A completed Task<bool> satisfies the non-generic Task return type.
            return ThreadingExtensions.TrueTask;
        }
    }
}
