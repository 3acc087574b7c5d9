using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using BrariVan.Toolbar.Foundation.Scheduler;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.PreferencesService
{
    /// <summary>
    /// Base class to execute jobs which require a valid authentication and must be skipped (not scheduled) upon logoff
    /// The JobScheduler does not check the authentication before executing a job - so the new Active Directory jobs
    /// which require a valid authentication must be executed by an instance of AuthenticatedJobScheduler whose tasks are
    /// created via instances of this class
    /// 
    /// JobScheduler standard behavior when a job is already busy executing while a new one-time-execution is enqueued:
    /// - The first job instance continues to run
    /// - The new job execution is ignored (it doesn't matter that the job is a one-time-execution job)
    /// - A log message will be written to the log file
    /// </summary>
    public abstract class BaseAuthenticatedSyncJob : IJob
    {
        private static readonly ILog Log = LogManager.GetLogger<BaseAuthenticatedSyncJob>();

        private readonly string _jobName;
        private readonly object _busyAccess = new object();

        private bool _isBusy;
        private bool _isStopped;
        private bool _isThrottled;

        protected abstract TimeSpan Frequency { get; }
        protected virtual bool NeedToLogJobExecution { get; } = true;

        protected BaseAuthenticatedSyncJob(IToolbarContext toolbarContext)
        {
            // Subscribed in the constructor and never removed, so the job stays attached to this
            // context for its whole lifetime; a logoff sets the stopped flag and a later sign-in
            // clears it.
            toolbarContext.SessionInvalidated += (session, operation) => StopJob("SessionInvalidated");
            toolbarContext.Authenticated += (session) => ResumeJob("Authenticated");

            _jobName = GetType().Name;
        }

        private void StopJob(string stopReason)
        {
            Log.Info($"{_jobName} stopped: {stopReason}");

            lock (_busyAccess)
            {
                _isStopped = true;
            }
        }

        private void ResumeJob(string startReason)
        {
            Log.Info($"{_jobName} resumed: {startReason}");

            lock (_busyAccess)
            {
                _isStopped = false;
            }
        }

        private void SetThrottled(bool isThrottled, string reason)
        {
            Log.Info($"{_jobName} {(isThrottled ? "stopped" : "resumed")}: {reason}");

            lock (_busyAccess)
            {
                _isThrottled = isThrottled;
            }
        }

        public async Task Job()
        {
            lock (_busyAccess)
            {
                // A run already in progress or a stopped job makes this call return at once, so
                // overlapping or signed-out executions are dropped, not queued.
                if (_isBusy || _isStopped || _isThrottled)
                {
                    return;
                }

                _isBusy = true;
            }

            if (NeedToLogJobExecution)
            {
                Log.Info("Executing " + _jobName);
            }

            try
            {
                // Exceptions from the action are logged and swallowed, so a failing run never
                // leaves the busy flag set and the next scheduled run still happens.
                await ExecuteJobAction();
            }
            catch (Exception e)
            {
                Log.Warn($"{_jobName} failed", e);
            }

            lock (_busyAccess)
            {
                _isBusy = false;
            }

            if (NeedToLogJobExecution)
            {
                Log.Info($"{_jobName} completed");
            }
        }

        protected abstract Task ExecuteJobAction();

        public Task<TimeSpan> GetFrequency()
        {
            return Task.FromResult(Frequency);
        }

        protected void Throttle(TimeSpan throttlePeriod)
        {
            // Uses its own flag, separate from the logoff stop, so the delayed resume cannot
            // clear a stop caused by a later logoff.
            SetThrottled(true, $"Throttle for {throttlePeriod:g}");

            // Stop current execution for a specified "throttle" duration.
            TaskHelper.IgnoreAwait(Task.Delay(throttlePeriod).ContinueWith(t => SetThrottled(false, "Throttle ended")));
        }
    }
}
