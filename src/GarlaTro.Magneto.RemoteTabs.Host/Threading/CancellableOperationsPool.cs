/*
 * Runs asynchronous operations, each under a new OperationId with its own CancellationTokenSource,
 * and keeps the task in a concurrent map so that another thread can cancel it by id or collect its
 * outcome later. A caller starts work with CreateCancellableOperation and may call CancelOperation
 * any number of times while the entry exists. The result must be fetched exactly once, with
 * GetResultOfOperation or GetResultOfVoidOperation. That fetch removes the entry and disposes the
 * token source, so a second fetch throws and any later cancel does nothing.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.RemoteTabs.Host.Threading
{
    /// <summary>
    /// Keeps each running operation under its id with its cancellation source, until its result is
    /// fetched. WorkspaceService hands the ids to the toolbar and reads the results back when
    /// OperationFinished has been sent.
    /// </summary>
    internal sealed class CancellableOperationsPool : ICancellableOperationsPool
    {
        private static readonly ILog Logger = LogManager.GetLogger<CancellableOperationsPool>();

        /// <summary>
        /// The starting thread, the continuation's pool thread and whoever cancels or fetches all
        /// share this map, so it is a concurrent dictionary. Entries leave it only through Take.
        /// </summary>
        private readonly ConcurrentDictionary<OperationId, Operation> _operations = new ConcurrentDictionary<OperationId, Operation>();

        public OperationId CreateCancellableOperation(Func<OperationId, CancellationToken, Task> operation, string operationName,
            Action<OperationId> operationFinishedHandle = null)
        {
            var id = new OperationId();
            var cancellation = new CancellationTokenSource();
            Logger.InfoFormat("Starting operation '{0}' with id {1}", operationName, id);
            Task task;
            try
            {
                task = operation(id, cancellation.Token);
            }
            catch (Exception e)
            {
                // A delegate that throws before returning a task becomes a faulted task. The id is
                // still stored, the finished handler still fires, and the exception comes back
                // when the result is fetched.
                task = Task.FromException(e);
            }

            // The entry is stored before the continuation is attached, so it is already in the map
            // when the finished handler runs and fetches it.
            _operations[id] = new Operation(task, cancellation);
            // No continuation options are given, so this runs after success, fault or cancellation
            // alike. It runs on a thread-pool thread, not the caller's context, so the handler
            // must not assume the UI thread.
            task.ContinueWith(t =>
            {
                Logger.InfoFormat("Operation '{0}' with id {1} finished: {2}", operationName, id, t.Status);
                operationFinishedHandle?.Invoke(id);
            }, TaskScheduler.Default);
            return id;
        }

        public OperationId CreateCancellableOperation<T>(Func<OperationId, CancellationToken, Task<T>> operation, string operationName,
            Action<OperationId> operationFinishedHandle = null)
        {
            // The Task<T> is only viewed as a Task, so the stored object stays a Task<T> and
            // GetResultOfOperation<T> can cast it back. Asking with a different T throws
            // InvalidCastException after Take has already removed the entry.
            return CreateCancellableOperation((id, token) => (Task)operation(id, token), operationName, operationFinishedHandle);
        }

        public T GetResultOfOperation<T>(OperationId operationId, string onError)
        {
            var task = (Task<T>)Take(operationId).Task;
            try
            {
                // Result blocks until the task completes. A fault or cancellation surfaces as an
                // AggregateException, which is logged with onError as the message and rethrown
                // unchanged.
                return task.Result;
            }
            catch (Exception e)
            {
                Logger.Error(onError, e);
                throw;
            }
        }

        public void GetResultOfVoidOperation(OperationId operationId, string onError)
        {
            try
            {
                // Wait blocks like Result and wraps a failure in an AggregateException the same
                // way.
                Take(operationId).Task.Wait();
            }
            catch (Exception e)
            {
                Logger.Error(onError, e);
                throw;
            }
        }

        public void CancelOperation(OperationId operationId)
        {
            // An unknown id, or one whose result was already fetched, is ignored, so cancelling
            // after the result is taken has no effect.
            if (_operations.TryGetValue(operationId, out var operation))
            {
                operation.Cancellation.Cancel();
            }
        }

        private Operation Take(OperationId operationId)
        {
            if (!_operations.TryRemove(operationId, out var operation))
            {
                throw new InvalidOperationException($"No operation with id {operationId}");
            }

            // Take does not wait for the task, so the source is disposed even while the task may
            // still be running. Because the entry is already out of the map, no CancelOperation
            // can reach the source afterwards.
            operation.Cancellation.Dispose();
            return operation;
        }

        private sealed class Operation
        {
            public Operation(Task task, CancellationTokenSource cancellation)
            {
                Task = task;
                Cancellation = cancellation;
            }

            public Task Task { get; }

            public CancellationTokenSource Cancellation { get; }
        }
    }
}
