using System;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation
{
    public static class RecurringTaskHelper
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(RecurringTaskHelper));

        /// <summary>
        /// Runs the action after dueTime and then once every period, each run after the last one
        /// ended, until the token is cancelled or the result is disposed.
        /// </summary>
        public static IDisposable StartRecurring(TimeSpan period, TimeSpan dueTime, Func<Task> action, CancellationToken cancellationToken)
        {
            var stop = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            Recur(period, dueTime, action, stop.Token).IgnoreAwait(Log, "Recurring task failed");
            return Disposable.Create(stop.Cancel);
        }

        private static async Task Recur(TimeSpan period, TimeSpan dueTime, Func<Task> action, CancellationToken cancellationToken)
        {
            try
            {
                await Task.Delay(dueTime, cancellationToken);
                while (true)
                {
                    await action();
                    await Task.Delay(period, cancellationToken);
                }
            }
            catch (OperationCanceledException)
            {
            }
        }
    }
}
