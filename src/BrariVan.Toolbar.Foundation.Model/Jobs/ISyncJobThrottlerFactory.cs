/*
 * Creates named throttlers that limit sync jobs to a maximum number of attempts per time period.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Model.Jobs
{
    public interface ISyncJobThrottler
    {
        bool StartJob();
        void EndJob();
        bool CanSync();
    }

    public interface ISyncJobThrottlerFactory
    {
        ISyncJobThrottler Create(TimeSpan period, int maxAttemptsPerPeriod, string jobName);
    }
}
