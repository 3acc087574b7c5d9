/*
 * Runs an operation that finishes out of band. ExecuteAsync launches it, waits until
 * MarkOperationAsFinished is called with the same OperationId, then gets the result through the
 * caller's finish delegate. The two sides meet through a shared dictionary of completion sources
 * keyed by id, so either call may come first.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation.Threading;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    [ManualRegistration]
    public class LongLivingOperationsPool : ILongLivingOperationsPool
    {
        private static readonly ILog Log = LogManager.GetLogger<LongLivingOperationsPool>();
        private readonly ConcurrentDictionary<OperationId, TaskCompletionSource> _waitingTasks = new ConcurrentDictionary<OperationId, TaskCompletionSource>();

        public async Task<T> ExecuteAsync<T>(Func<OperationId> operationLaunch, Func<OperationId, T> operationFinish, CancellationToken cancellationToken = new CancellationToken(), Action<OperationId> cancelOperation = null)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var operationId = operationLaunch();
            Log.Debug($"Operation {operationId} launched");
            // GetOrAdd here and in MarkOperationAsFinished means a finish signalled before this
            // line leaves an entry that is already complete, so the await below returns at once
            // instead of missing the signal.
            var taskToWait = _waitingTasks.GetOrAdd(operationId, _ => new TaskCompletionSource());
            CancellationTokenRegistration? cancellationTokenRegistration = null;
            try
            {
                if (cancelOperation != null)
                {
                    Log.Debug($"Registering cancellation action on cancellationToken");
                    // The cancel delegate can only be hooked up after launch because it needs the
                    // id. If the token is already cancelled, Register runs it straight away.
                    cancellationTokenRegistration = cancellationToken.Register(() =>
                    {
                        cancelOperation(operationId);
                    });
                }
                else
                {
                    Log.Debug($"Cancel action is null, so skip registration on cancellation token");
                }
              
                await taskToWait.Task.WithWaitCancellation(cancellationToken);
                Log.Debug($"Got message that operation {operationId} has finished. Trying to get operation result");
                // The result is read only after the finish signal, not from the launch call.
                var result = operationFinish(operationId);
                Log.Debug($"Successfully got result of operation {operationId}");
                return result;
            }
            finally
            {
                // Disposing the registration keeps cancelOperation from running if the token is
                // cancelled after this call has returned or thrown.
                cancellationTokenRegistration?.Dispose();
            }
        }

        public void MarkOperationAsFinished(OperationId operationId)
        {
            Log.Debug($"Marking operation {operationId} as finished");
            _waitingTasks.GetOrAdd(operationId, _ => new TaskCompletionSource()).Complete();
        }
    }
}
