/*
 * Wraps a deferred launch action so a queue can run it with a time bound under a correlation
 * context, while callers await its outcome separately. Launch runs ExecuteTask with a 120-second
 * limit and logs, rather than throws, on timeout or failure; the generic subclass copies the
 * factory's result, cancellation or exception onto a TaskCompletionSource exposed as
 * TaskWithResult.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Logging;
using BrariVan.Toolbar.Foundation.Threading;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LaunchStrategy;

public abstract class LaunchTaskBase : ILaunchTask
{
    private static readonly ILog Log = LogManager.GetLogger<LaunchTaskBase>();
    private static readonly ITimedTaskFactory TimedTaskFactory = new TimedTaskFactory();
    private static readonly TimeSpan LaunchWaitTimeout = TimeSpan.FromSeconds(120);
    private readonly CorrelationContext _correlationContext;

    public abstract Task Task { get; }

    protected abstract Task ExecuteTask();

    protected LaunchTaskBase(string key, CorrelationContext correlationContext = null)
    {
        Key = key;
        // Captured at construction when none is passed, so Launch later runs under the context of
        // the code that created the task.
        _correlationContext = correlationContext ?? LogContextExtensions.ExtractCorrelationContext();
    }

    public string Key { get; }

    public Task Launch()
    {
        return Launch(CancellationToken.None);
    }

    public async Task Launch(CancellationToken cancellationToken)
    {
        await LogContextExtensions.ExecuteWithCorrelationIdAsync(async () =>
        {
            try
            {
                // A false result is logged as the 120-second limit being exceeded and Launch
                // completes; TaskWithResult is settled only by ExecuteTask, never by this path.
                if (!await TimedTaskFactory.TimeoutAfter(ExecuteTask(), LaunchWaitTimeout, cancellationToken))
                {
                    Log.Warn($"Launch task is taking too long. Timeout of {LaunchWaitTimeout.TotalSeconds} seconds exceeded. Starting next launch task");
                }
            }
            catch (Exception ex)
            {
                Log.Error("Launch task failed", ex);
            }
        }, _correlationContext);
    }
}

public class LaunchTask<TData, TResult> : LaunchTaskBase
{
    private readonly TData _data;
    private readonly Func<Task<TResult>> _taskFactory;
    private readonly TaskCompletionSource<TResult> _tcs;

    /// <summary>
    /// The key is the data's ToString, or null when the data is null.
    /// </summary>
    public LaunchTask(TData data, Func<Task<TResult>> taskFactory, CorrelationContext _correlationContext = null) : base(data?.ToString(), _correlationContext)
    {
        _data = data;
        _taskFactory = taskFactory;
        _tcs = new TaskCompletionSource<TResult>();
        TaskWithResult = _tcs.Task;
    }

    public override Task Task => TaskWithResult;
    public Task<TResult> TaskWithResult { get; }

    protected override async Task ExecuteTask()
    {
        try
        {
            TResult result = await _taskFactory();
            _tcs.TrySetResult(result);
        }
        catch (OperationCanceledException)
        {
            _tcs.TrySetCanceled();
            // Rethrown after settling the completion source so the catch in Launch logs the
            // failure.
            throw;
        }
        catch (Exception ex)
        {
            _tcs.TrySetException(ex);
            throw;
        }
    }
}
