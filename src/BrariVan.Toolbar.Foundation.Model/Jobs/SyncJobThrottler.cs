/*
 * Guards a recurring job in two independent ways. StartJob and EndJob keep at most one run in
 * progress through an atomic flag. CanSync caps how many syncs pass within a fixed time window. A
 * caller that gets true from StartJob must call EndJob before the next run can start.
 */
using System;
using System.Threading;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.Model.Jobs
{
    internal class SyncJobThrottler : ISyncJobThrottler
    {
        private static readonly ILog Log = LogManager.GetLogger<SyncJobThrottler>();

        /// <summary>
        /// MinValue makes the first CanSync call start a new window.
        /// </summary>
        private DateTimeOffset _periodStart = DateTimeOffset.MinValue;
        private int _jobIsInProgressMarker;

        private readonly TimeSpan _period;
        private int _syncCountInPeriod;
        private readonly int _maxAttemptsPerPeriod;
        private readonly string _jobName;

        public SyncJobThrottler(TimeSpan period, int maxAttemptsPerPeriod, string jobName)
        {
            _period = period;
            _maxAttemptsPerPeriod = maxAttemptsPerPeriod;
            _jobName = jobName;
        }

        public bool StartJob()
        {
            var isAlreadyInProgress = Interlocked.CompareExchange(ref _jobIsInProgressMarker, 1, 0);
            if (isAlreadyInProgress == 1)
            {
                Log.InfoFormat("{0}: Previous job run is still in progress.", _jobName);
                return false;
            }

            return true;
        }

        public void EndJob()
        {
            Interlocked.Exchange(ref _jobIsInProgressMarker, 0);
        }

        public bool CanSync()
        {
            var now = DateTimeOffset.UtcNow;
            var passedTime = now - _periodStart;

            // The window restarts at the first call after it has fully elapsed. Calls within the
            // window, whether allowed or not, keep raising the count.
            if (passedTime > _period)
            {
                _periodStart = now;
                _syncCountInPeriod = 0;
            }

            _syncCountInPeriod++;

            // check == MaxAttemptsPerPeriod + 1 to make warn message only one time
            if (_syncCountInPeriod == _maxAttemptsPerPeriod + 1)
                Log.WarnFormat(
                    "{3}: Reached max update per period limit - {0} per {1}. Local updates synchronization will be disabled for next {2}",
                    _maxAttemptsPerPeriod,
                    _period,
                    _period - passedTime,
                    _jobName);

            // With max 3 and a one-minute period, calls one to three return true and the fourth
            // warns and returns false. Later calls stay false until the minute has passed.
            var result = _syncCountInPeriod <= _maxAttemptsPerPeriod;
            if (result)
                Log.InfoFormat("{0}: Synchronize", _jobName);

            return result;
        }
    }
}
