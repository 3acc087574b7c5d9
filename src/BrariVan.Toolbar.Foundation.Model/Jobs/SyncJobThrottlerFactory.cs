/*
 * Each call builds a new throttler with its own window, count and in-progress flag; nothing is
 * shared or cached.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Model.Jobs
{
    internal class SyncJobThrottlerFactory : ISyncJobThrottlerFactory
    {
        public ISyncJobThrottler Create(TimeSpan period, int maxAttemptsPerPeriod, string jobName)
        {
            return new SyncJobThrottler(period, maxAttemptsPerPeriod, jobName);
        }
    }
}
