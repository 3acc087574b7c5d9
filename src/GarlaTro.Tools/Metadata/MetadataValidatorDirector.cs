/*
 * Connects a stream of metadata batches to a validator and sends every error it finds to an
 * exception-handling strategy. The constructor subscribes at once. Each batch is chained onto the
 * previous batch's task, so batches are validated one after another. Within a batch, per-metadata
 * errors are handled first, then the validator's batch-completed errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading.Tasks;

namespace GarlaTro.Tools.Metadata;

using Contracts;
using Contracts.Metadata;
using BrariVan.Common;
using BrariVan.Common.Extensions;

internal sealed class MetadataValidatorDirector
{
    public MetadataValidatorDirector(
        IMetadataValidator validator,
        IObservable<IEnumerable<BaseMetadata>> metadataObservable,
        IExceptionHandlingStrategy exceptionHandlingStrategy,
        TaskScheduler scheduler)
    {
        validator.ArgumentIsNotNull();
        metadataObservable.ArgumentIsNotNull();
        exceptionHandlingStrategy.ArgumentIsNotNull();
        scheduler.ArgumentIsNotNull();

        _validator = validator;
        _taskFactory = new TaskFactory(scheduler);

        _exceptionHandlingStrategy = exceptionHandlingStrategy;

        _ = metadataObservable
            .Subscribe(OnNext, HandleError);
    }

    private readonly IMetadataValidator _validator;
    private readonly IExceptionHandlingStrategy _exceptionHandlingStrategy;
    private readonly TaskFactory _taskFactory;
    private readonly object _sync = new();

    /// <summary>
    /// Starts as an already-finished task, so the first batch begins at once.
    /// </summary>
    private Task _metadataTask = ThreadingExtensions.TrueTask;

    private void HandleError(Exception exception)
    {
        _exceptionHandlingStrategy.HandleError(exception);
    }

    private void HandleErrors(IEnumerable<Exception> exceptions)
    {
        foreach (var exception in exceptions)
        {
            HandleError(exception);
        }
    }

    private void OnNext(IEnumerable<BaseMetadata> metadataCollection)
    {
        // The lock keeps concurrent notifications from each chaining onto the same old task, which
        // would let batches overlap.
        lock (_sync)
        {
            // The antecedent is ignored, so a failed earlier batch does not stop later batches
            // from running.
            _metadataTask = _metadataTask
                .ContinueWith(_ => HandleMetadataAsync(metadataCollection), _taskFactory.Scheduler)
                .Unwrap(_taskFactory.Scheduler);
        }
    }

    private Task HandleMetadataAsync(IEnumerable<BaseMetadata> metadataCollection)
    {
        var tasks = metadataCollection.Select(metadata => _validator.GetErrorsAsync(metadata))
            .ToArray();

        // An empty batch also skips the batch-completed check.
        if (tasks.Length is 0)
            return ThreadingExtensions.TrueTask;

        return _taskFactory
            .ContinueWhenAll(tasks, tasks =>
            {
                var errors = tasks.SelectMany(x => x.Result);

                HandleErrors(errors);

                // This runs only after every per-metadata task has finished, so all providers in
                // the batch are recorded before missing or duplicate providers are checked.
                return _validator.GetBatchCompletedErrorsAsync()
                    .ContinueWith(HandleBatchCompletedErrors, _taskFactory);
            }).Unwrap(_taskFactory.Scheduler);

        void HandleBatchCompletedErrors(Task<MetadataValidationException[]> task)
        {
            HandleErrors(task.Result);
        }
    }
}
