/*
 * Expires the session after a delay. ScheduleRelogin starts a background task that waits the given
 * time through IDelayHelper and then calls ExpireSession on a newly created expiry service. Only
 * the most recent wait is tracked: scheduling again cancels the previous token source, and
 * CancelScheduledRelogin cancels the current one.
 */
namespace BrariVan.Toolbar.UI.Services.SessionExpiry
{
    using global::Common.Logging;
    using BrariVan.Toolbar.Foundation;
    using BrariVan.Toolbar.Foundation.Model.SessionExpiry;
    using BrariVan.Toolbar.Model.SessionExpiry;
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    internal sealed class ReloginScheduler : IReloginScheduler
    {

        private readonly Func<ISessionExpiryService> _sessionExpiryServiceFactory;
        private static readonly ILog Log = LogManager.GetLogger<ReloginScheduler>();
        /// <summary>
        /// Volatile so a cancellation requested from another thread sees the latest source written
        /// by ScheduleReloginInternal.
        /// </summary>
        private volatile CancellationTokenSource _loginCancellationToken;
        private readonly IDelayHelper _delayHelper;

        public ReloginScheduler(
            Func<ISessionExpiryService> sessionExpiryServiceFactory,
            IDelayHelper delayHelper)
        {
            _sessionExpiryServiceFactory = sessionExpiryServiceFactory;
            _delayHelper = delayHelper;
        }

        public void CancelScheduledRelogin()
        {
            // Null means nothing was ever scheduled; an already cancelled source is left alone so
            // the cancel log is not repeated.
            if (_loginCancellationToken == null || _loginCancellationToken.IsCancellationRequested)
            {
                return;
            }

            Log.InfoFormat("Cancelling outstanding scheduled Re-Login");
            _loginCancellationToken.Cancel();
        }

        public void ScheduleRelogin(TimeSpan remainingTime)
        {
            TaskHelper.IgnoreAwait(
                TaskHelper.IgnoreCancellation(ScheduleReloginInternal(remainingTime)),
                Log,
                "Error on scheduled relogin");
            // The async method runs synchronously up to its first await, so the "Scheduling" log
            // and the cancellation of the previous wait happen before this line.
            Log.InfoFormat("Scheduled re-Login in {0:g}.", remainingTime);
        }


        private async Task ScheduleReloginInternal(TimeSpan remainingTime)
        {
            Log.InfoFormat("Scheduling Re-Login in {0:g}.", remainingTime);

            // Cancels the previous wait before the field is replaced, so the earlier task stops
            // instead of also expiring the session.
            CancelScheduledRelogin();

            _loginCancellationToken = new CancellationTokenSource();

            await _delayHelper.Delay(remainingTime, _loginCancellationToken.Token).ConfigureAwait(false);

            // Guards against a delay that returns normally after cancellation rather than
            // throwing.
            if (_loginCancellationToken.Token.IsCancellationRequested)
            {
                Log.InfoFormat("Scheduled Re-Login cancelled");
                return;
            }

            Log.InfoFormat("Executing scheduled Re-Login");

            await _sessionExpiryServiceFactory().ExpireSession();
        }
    }
}
