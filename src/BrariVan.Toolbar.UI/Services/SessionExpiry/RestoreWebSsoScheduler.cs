/*
 * Keeps retrying transparent authentication in the background to restore WebSSO until 15 minutes
 * before the session expires. ScheduleWebSsoRestoration queues the retry loop on the thread pool
 * when transparent authentication is enabled. The loop cancels any earlier run, waits a growing
 * interval, tries authentication, and stops on the first success or the deadline. On success that
 * was not cancelled, it writes the new session, turns safe mode off and starts a forced app sync
 * without awaiting it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Model.SessionExpiry;

namespace BrariVan.Toolbar.UI.Services.SessionExpiry
{
    public class RestoreWebSsoScheduler : IRestoreWebSsoScheduler
    {
        private static readonly ILog Log = LogManager.GetLogger<RestoreWebSsoScheduler>();
        /// <summary>
        /// Replaced by each run of the retry loop; CancelScheduledWebSsoRestoration cancels
        /// whichever run is current.
        /// </summary>
        private CancellationTokenSource _cancellationToken;
        private readonly Func<IAuthenticationServiceClient> _authenticationServiceClientFactory;
        private readonly IToolbarContext _toolbarContext;
        private readonly IToolbarContextWriter _toolbarContextWriter;
        private readonly Func<IAppsSyncService> _appsSyncServiceFactory;
        private readonly ITimedTaskFactory _timedTaskFactory;

        public RestoreWebSsoScheduler(Func<IAuthenticationServiceClient> authenticationServiceClientFactory,
            IToolbarContext toolbarContext,
            IToolbarContextWriter toolbarContextWriter,
            Func<IAppsSyncService> appsSyncServiceFactory,
            ITimedTaskFactory timedTaskFactory)
        {
            _authenticationServiceClientFactory = authenticationServiceClientFactory;
            _toolbarContext = toolbarContext;
            _toolbarContextWriter = toolbarContextWriter;
            _appsSyncServiceFactory = appsSyncServiceFactory;
            _timedTaskFactory = timedTaskFactory;
        }

        public void ScheduleWebSsoRestoration(string userName, DateTimeOffset sessionExpiration)
        {
            if (_toolbarContext.Configuration.UseTransparentAuthentication)
            {
                TaskHelper.IgnoreAwait(
                    TaskHelper.ScheduleOnThreadPool(() =>
                            ScheduleWebSsoRestorationInternal(userName, sessionExpiration.Subtract(TimeSpan.FromMinutes(15))),
                        default(CancellationToken)),
                    Log,
                    "Error on scheduled WebSSO restoration");
                Log.InfoFormat("Scheduled WebSSO restoration");
            }
            else
            {
                Log.InfoFormat("WebSSO restoration was not scheduled, because transparent authentication disabled");
            }
        }

        private async Task ScheduleWebSsoRestorationInternal(string userName, DateTimeOffset retryUntil)
        {
            CancelScheduledWebSsoRestoration();

            _cancellationToken = new CancellationTokenSource();
            var cancellationToken = _cancellationToken.Token;

            var retryCount = 0;
            ISession newSession = null;
            // If the deadline has already passed, the loop never runs and nothing is written. The
            // deadline is checked only before each wait, so an attempt can start after retryUntil.
            while (DateTimeOffset.Now < retryUntil && newSession == null)
            {
                var nextRetryInterval = GetNextRetryInterval(retryCount);
                Log.InfoFormat("Scheduling next WebSSO restoration in {0} minutes", nextRetryInterval.TotalMinutes);

                await _timedTaskFactory.Delay(nextRetryInterval, cancellationToken);

                if (cancellationToken.IsCancellationRequested)
                {
                    Log.InfoFormat("Scheduled WebSSO restoration cancelled");
                    return;
                }

                Log.Info("Trying to restore WebSSO in background");
                try
                {
                    newSession =
                        await
                            _authenticationServiceClientFactory()
                                .PerformTransparentAuthenticationAs(userName);
                    Log.Info("Successfully re-authenticated transparently in background");
                }
                catch (Exception e)
                {
                    Log.Warn("WebSSO not restored", e);
                }

                // Counts every attempt, failed or not, to pick the next interval; a success ends
                // the loop through newSession.
                retryCount++;
            }
            if (newSession == null) return;
            // Catches a cancellation that arrived during the final authentication call, after the
            // last in-loop check.
            if (cancellationToken.IsCancellationRequested) return;
            _toolbarContextWriter.LoggedIn(newSession);
            _toolbarContextWriter.NotifyToolbarSafeModeOff();
#pragma warning disable CS4014
            TaskHelper.IgnoreAwait( _appsSyncServiceFactory()
                 .SyncApps(force: true),
                 Log,
                 "Error on syncing apps after WebSSO restoration");
#pragma warning restore CS4014   
        }

        private TimeSpan GetNextRetryInterval(int count)
        {
            // Waits in minutes per attempt. Example: count 0 waits 1, count 2 waits 15, and count
            // 5 and every later count wait 60.
            var retryIntervals = new[] {1, 5, 15, 15, 15, 60};
            var length = retryIntervals.Length;
            return TimeSpan.FromMinutes((count < length) ? retryIntervals[count] : retryIntervals[length - 1]);
        }

        public void CancelScheduledWebSsoRestoration()
        {
            if (_cancellationToken == null || _cancellationToken.IsCancellationRequested)
            {
                return;
            }

            Log.InfoFormat("Cancelling outstanding scheduled WebSSO restoration");
            _cancellationToken.Cancel();
        }
    }
}
