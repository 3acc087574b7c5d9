/*
 * Provides delays and timeout-bounded waits as injectable calls; WhenAll and TimeoutAfter report
 * their outcome as a bool.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Threading
{
    public interface ITimedTaskFactory
    {
        /// <summary>
        /// The default token equals CancellationToken.None, which never cancels.
        /// </summary>
        Task Delay(TimeSpan timeout, CancellationToken cancellationToken = new CancellationToken());
        Task Delay(int timeoutMs, CancellationToken cancellationToken = new CancellationToken());
        Task<bool> WhenAll(IEnumerable<Task> tasks, TimeSpan timeout);
        Task<bool> TimeoutAfter(Task task, TimeSpan timeout, CancellationToken cancellationToken = new CancellationToken());
    }
}
