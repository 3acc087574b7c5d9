namespace BrariVan.Common
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Extensions;
    using JetBrains.Annotations;
    using Threading;
    using GarlaTro.Contracts;
    using GarlaTro.Contracts.Metadata;

    /// <summary>
    /// A handler for <see cref="BaseMetadata"/>.
    /// </summary>
    /// <typeparam name="T">A type derived from <see cref="BaseMetadata"/>.</typeparam>
    public abstract class BaseMetadataHandler<T> where T : BaseMetadata
    {
        /// <summary>
        /// The latch for completion of the sequence.
        /// </summary>
        private readonly Latch _completeLatch = new Latch();

        /// <summary>
        /// The source for satisfaction task when the given type is retrieved.
        /// </summary>
        private readonly IObservable<BaseMetadata> _metadataObservable;

        /// <summary>
        /// The suppressed handling strategy for the exceptions resulted from the handling tasks.
        /// </summary>
        private readonly IExceptionHandlingStrategy _suppressedHandlingStrategy;

        /// <summary>
        /// The factory to create tasks.
        /// </summary>
        private readonly TaskFactory _taskFactory;

        /// <summary>
        /// Contains registration tasks for completion.
        /// Once null - the sequence is completed and new elements cannot be added to the array.
        /// </summary>
        private List<Task> _registrationTasks = new List<Task> { ThreadingExtensions.TrueTask };

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseMetadataHandler{T}" /> class.
        /// </summary>
        /// <param name="metadataObservable">The metadata observable.</param>
        /// <param name="suppressedHandlingStrategy">The suppressed handling strategy for exception from the handlers.</param>
        /// <param name="taskFactory">The task factory.</param>
        protected BaseMetadataHandler(
            [NotNull] IObservable<BaseMetadata> metadataObservable,
            [NotNull] IExceptionHandlingStrategy suppressedHandlingStrategy,
            [NotNull] TaskFactory taskFactory)
        {
            Guard.ArgumentIsNotNull(metadataObservable, "metadataObservable");
            Guard.ArgumentIsNotNull(taskFactory, "taskFactory");
            Guard.ArgumentIsNotNull(suppressedHandlingStrategy, "suppressedHandlingStrategy");

            _metadataObservable = metadataObservable;
            _suppressedHandlingStrategy = suppressedHandlingStrategy;
            _taskFactory = taskFactory;
        }

        /// <summary>
        /// Handles the specified metadata.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        /// <returns>The task which holds the result of handling.</returns>
        protected abstract Task HandleMetadata(T metadata);

        /// <summary>
        /// Called when the completion of metadata handling is completed.
        /// </summary>
        protected abstract void HandleCompleted();

        /// <summary>
        /// Subscribes to observables for processing metadata and metadata sequence.
        /// </summary>
        /// <returns>The disposable instance to discontinue either.</returns>
        protected IDisposable Subscribe()
        {
            // Error and completion both lead to ProcessCompleted, so HandleCompleted also runs
            // after a failed stream. The cast throws InvalidCastException for any metadata that is
            // not a T.
            return _metadataObservable.Subscribe(
                m => ProcessMetadata((T)m),
                ex => ProcessCompleted(),
                ProcessCompleted);
        }

        /// <summary>
        /// Manages the processing of the metadata and its completion.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        private void ProcessMetadata(T metadata)
        {
            // Handler faults go to the suppressed strategy through a continuation. Completion
            // waits on that continuation, not on the handler's own task.
            var task = HandleMetadata(metadata)
                .ContinueWhenFaulted(
                    t => _suppressedHandlingStrategy.HandleError(t.Exception),
                    _taskFactory);

            // If still can fill the array
            if (_completeLatch.IsOpen)
            {
                // Checked again under the lock because ProcessCompleted may close the latch and
                // null the list between the first check and this point. Tasks started after that
                // are not tracked, and completion does not wait for them.
                lock (_completeLatch)
                {
                    // Check again
                    if (_completeLatch.IsOpen)
                    {
                        _registrationTasks.Add(task);
                    }
                }
            }
        }

        /// <summary>
        /// Manages the completion of the metadata handling.
        /// </summary>
        private void ProcessCompleted()
        {
            // Completion goes ahead only when TryEnter succeeds. ProcessMetadata reads IsOpen on
            // the same latch to decide whether to keep adding tasks.
            if (_completeLatch.TryEnter())
            {
                Task[] tasks;
                lock (_completeLatch)
                {
                    // The copy and the null are made under the same lock that ProcessMetadata adds
                    // under, so no task is added to a list that has already been copied.
                    tasks = _registrationTasks.ToArray();
                    _registrationTasks = null;
                }

                // ContinueWhenAll rejects an empty array, so an empty snapshot starts
                // HandleCompleted directly.
                if (tasks.Length == 0)
                {
                    _taskFactory.StartNew(HandleCompleted);
                    return;
                }

                // ContinueWhenAll runs whether the tasks succeeded or faulted, so one failing
                // handler does not hold back HandleCompleted.
                _taskFactory.ContinueWhenAll(tasks, t => HandleCompleted());
            }
        }
    }
}
