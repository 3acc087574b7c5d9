/*
 * Schedules a background re-login: after the given wait it silently re-authenticates the user
 * through a freshly created authentication client and hands the new session to the toolbar
 * context. A new schedule, or CancelScheduledRelogin, cancels the pending wait through the shared
 * cancellation source. A failed login marks the background session invalid and rethrows into the
 * error handling set up by ScheduleRelogin.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.SessionExpiry;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Model.SessionExpiry;

namespace BrariVan.Toolbar.UI.Services.SessionExpiry
{
    internal class ReloginInBackgroundScheduler : IReloginInBackgroundScheduler
    {
        private static readonly ILog Log = LogManager.GetLogger<ReloginInBackgroundScheduler>();
        /// <summary>
        /// Source of the most recent schedule; replaced on each schedule.
        /// </summary>
        private CancellationTokenSource _loginCancellationToken;
        private readonly Func<IAuthenticationServiceClient> _authenticationServiceClientFactory;
        private readonly IToolbarContextWriter _toolbarContextWriter;
        private readonly IDelayHelper _delayHelper;

        public ReloginInBackgroundScheduler(Func<IAuthenticationServiceClient> authenticationServiceClientFactory, IToolbarContextWriter toolbarContextWriter, IDelayHelper delayHelper)
        {
            _authenticationServiceClientFactory = authenticationServiceClientFactory;
            _toolbarContextWriter = toolbarContextWriter;
            _delayHelper = delayHelper;
        }

        public void CancelScheduledRelogin()
        {
            // Nothing to do when no schedule exists or the latest one is already cancelled.
            if ((_loginCancellationToken == null) || _loginCancellationToken.IsCancellationRequested)
            {
                return;
            }

            Log.InfoFormat("Cancelling outstanding scheduled Re-Login");
            _loginCancellationToken.Cancel();
        }

        public void ScheduleRelogin(string userName, TimeSpan remainingTime)
        {
            // The async method runs synchronously up to its first await, so the previous schedule
            // is cancelled and the new source stored before this returns; the caller never waits
            // for the delay or the login.
            TaskHelper.IgnoreAwait(ScheduleReloginInternal(userName, remainingTime), Log, "Error on scheduled relogin");
            Log.InfoFormat("Scheduled background re-login in {0:g}.", remainingTime);
        }

        private async Task ScheduleReloginInternal(string userName, TimeSpan remainingTime)
        {
            Log.InfoFormat("Scheduling background re-login in {0:g}.", remainingTime);

            CancelScheduledRelogin();

            // Kept in a local as well: a later schedule overwrites the field, yet this run must
            // check its own source.
            var cancellationTokenSource = new CancellationTokenSource();
            _loginCancellationToken = cancellationTokenSource;
            await _delayHelper.Delay(remainingTime, cancellationTokenSource.Token);

            if (cancellationTokenSource.Token.IsCancellationRequested)
            {
                Log.InfoFormat("Scheduled background re-login cancelled");
                return;
            }

            Log.Info("Trying to re-authenticate transparently in background");
            ISession session;
            try
            {
                session = await _authenticationServiceClientFactory().PerformTransparentAuthenticationAs(userName);
                Log.Info("Successfully re-authenticated transparently in background");
            }
            catch (Exception)
            {
                // Invalidation starts without waiting, then the exception is rethrown.
                TaskHelper.IgnoreAwait(_toolbarContextWriter.InvalidateBackgroundSession(), Log, "Error on invalidating background session");
                throw;
            }
            // Outside the try, so a failure here does not invalidate the session.
            _toolbarContextWriter.LoggedInInBackground(session);
        }
    }
}
