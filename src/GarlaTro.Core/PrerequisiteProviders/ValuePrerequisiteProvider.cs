/*
 * Resolves a value prerequisite in two steps. The repository first answers the prerequisite's own
 * metadata with a callback context, and then, on the given scheduler, the prerequisite computes
 * its value from that context. A faulted context or a refused permission ends the chain with a
 * failed task instead of a value. The caller's instance context scope is captured before the work
 * goes asynchronous and is restored around the value call.
 */
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Exceptions;
using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Core.PrerequisiteProviders
{
    /// <summary>
    /// Answers value prerequisites (function, converter, value prerequisites): their own metadata
    /// is resolved through the repository first, then the prerequisite computes its value from the
    /// resulting callback context, in the instance context scope of the caller.
    /// </summary>
    internal sealed class ValuePrerequisiteProvider : IPrerequisiteProvider<object>
    {
        private readonly IPrerequisiteRepository _repository;
        private readonly IInstanceContextFactory _contextFactory;
        private readonly TaskScheduler _scheduler;

        public ValuePrerequisiteProvider(IPrerequisiteRepository repository, IInstanceContextFactory contextFactory, TaskScheduler scheduler)
        {
            Guard.ArgumentIsNotNull(repository, "repository");
            Guard.ArgumentIsNotNull(contextFactory, "contextFactory");
            Guard.ArgumentIsNotNull(scheduler, "scheduler");

            _repository = repository;
            _contextFactory = contextFactory;
            _scheduler = scheduler;
        }

        public Task<object> GetValueAsync(IPrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            // A prerequisite that is not an IValuePrerequisite throws InvalidCastException here,
            // before any task exists.
            var valuePrerequisite = (IValuePrerequisite)prerequisite;
            // Captured on the caller's thread, because the continuation below runs on _scheduler
            // and not on that thread.
            var scope = _contextFactory.CaptureScope();

            return _repository
                .GetCallbackContextAsync(valuePrerequisite.PrerequisiteMetadata)
                .ContinueWith(
                    contextTask =>
                    {
                        // If the repository's task failed, reading Result rethrows, and the task
                        // returned to the caller faults with that error.
                        IPrerequisiteCallbackContext context = contextTask.Result;

                        if (context.IsFaulted)
                        {
                            return context.GetFailureReasonAsync()
                                .ContinueSynchronouslyWith<System.Exception, object>(
                                    reason => { throw new PrerequisiteProviderException(prerequisite.PrerequisiteType, reason.Result); },
                                    _scheduler);
                        }

                        if (!context.IsPermitted)
                        {
                            return ThreadingExtensions.FromException<object>(new PermissionDeniedException(prerequisite.ToString()));
                        }

                        // A clone per use leaves the captured scope as it was. The scope covers
                        // only the call that starts the value task, and it ends when that task is
                        // returned, not when it completes.
                        using (scope.Clone().BeginScope())
                        {
                            return valuePrerequisite.GetValueAsync(context);
                        }
                    },
                    CancellationToken.None,
                    TaskContinuationOptions.None,
                    _scheduler)
                .Unwrap(_scheduler);
        }
    }
}
