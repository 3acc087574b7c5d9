/*
 * Makes sure the current session holds both SAML assertions. It asks a complementer for the
 * missing one and writes the result back to the toolbar context. Runs are triggered by
 * authentication, background authentication and toolbar start; each is scheduled on the thread
 * pool without being awaited. A one-slot semaphore makes runs happen one at a time, and each run
 * is bounded by a ten-minute timeout. Shutdown unhooks the events and cancels the current run's
 * token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Polly;
using Polly.Timeout;

namespace BrariVan.Toolbar.Foundation.Model.Authentication
{
    public class SamlCompletenessWatcher : IToolbarApplicationService
    {
        private static readonly ILog Log = LogManager.GetLogger<SamlCompletenessWatcher>();

        private readonly IToolbarContext _toolbarContext;
        private readonly IToolbarContextWriter _toolbarContextWriter;
        private readonly ISamlComplementer _samlComplementer;
        /// <summary>
        /// Pessimistic mode stops waiting at the limit even if the delegate ignores its token, so
        /// the abandoned work can keep running in the background.
        /// </summary>
        private readonly AsyncTimeoutPolicy _timeoutPolicy;

        /// <summary>
        /// One slot: a run triggered while another is running waits its turn instead of running
        /// alongside it.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Replaced at the start of each run, so shutdown cancels whichever run is current.
        /// </summary>
        private CancellationTokenSource _cancellation;

        public SamlCompletenessWatcher(IToolbarContext toolbarContext, IToolbarContextWriter toolbarContextWriter, ISamlComplementer samlComplementer)
        {
            _toolbarContext = toolbarContext;
            _toolbarContextWriter = toolbarContextWriter;
            _samlComplementer = samlComplementer;
            _timeoutPolicy = Policy.TimeoutAsync(TimeSpan.FromMinutes(10), TimeoutStrategy.Pessimistic);
        }

        /// <summary>
        /// Only hooks events; nothing runs until one of them fires.
        /// </summary>
        public Task Initialize()
        {
            _toolbarContext.Authenticated += ToolbarContextOnAuthenticated;
            _toolbarContext.AuthenticatedInBackground += ToolbarContextOnAuthenticated;
            _toolbarContext.ToolbarShuttingDown += ToolbarContextOnToolbarShuttingDown;
            _toolbarContext.ToolbarStarted += ToolbarContextOnToolbarStarted;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Unhooks all four events so no further runs are scheduled, then cancels the run in
        /// progress, if any.
        /// </summary>
        private void ToolbarContextOnToolbarShuttingDown(RegisterAsyncOperation registerAsyncOperation)
        {
            _toolbarContext.Authenticated -= ToolbarContextOnAuthenticated;
            _toolbarContext.AuthenticatedInBackground -= ToolbarContextOnAuthenticated;
            _toolbarContext.ToolbarShuttingDown -= ToolbarContextOnToolbarShuttingDown;
            _toolbarContext.ToolbarStarted -= ToolbarContextOnToolbarStarted;
            _cancellation?.Cancel();
        }

        private void ToolbarContextOnAuthenticated(ISession session)
        {
            Log.Info("Toolbar authenticated, checking if SAML complementation is needed.");
            ScheduleComplementation(session);
        }

        /// <summary>
        /// Uses the context's current session, since this event carries none.
        /// </summary>
        private void ToolbarContextOnToolbarStarted()
        {
            Log.Info("Toolbar started, checking if SAML complementation is needed.");
            ScheduleComplementation(_toolbarContext.Session);
        }

        private void ScheduleComplementation(ISession session)
        {
            // Not awaited; failures are logged under the given message and do not reach the code
            // that raised the event.
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(async () =>
            {
                await AddMissingSamlAndUpdateContextWithTimeout(session);
            }), Log, "Failed to complement SAML");
        }

        private async Task AddMissingSamlAndUpdateContextWithTimeout(ISession session)
        {
            // Waits without a token, so a queued run still waits for the slot even after shutdown
            // has begun.
            await _semaphore.WaitAsync();
            try
            {
                // A fresh source for each run, so a cancel from an earlier run does not carry
                // over.
                _cancellation = new CancellationTokenSource();
                // At the limit the policy stops waiting for the attempt and cancels the token it
                // passes to it, which also follows the shutdown token.
                await _timeoutPolicy.ExecuteAsync(ct => AddMissingSamlAndUpdateContext(session, ct), _cancellation.Token);
            }
            catch (Exception ex)
            {
                // Catches a timeout, a cancellation and complementer errors alike. Cancelling the
                // token also signals an abandoned attempt that still watches it.
                Log.Error(@"Failed to complement SAML", ex);
                _cancellation.Cancel();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Returns without changes if the toolbar has not started or the session already has both
        /// assertions. The context is updated only when the complemented session has both;
        /// otherwise the result is dropped after the attempt.
        /// </summary>
        private async Task AddMissingSamlAndUpdateContext(ISession session, CancellationToken cancellationToken)
        {
            if (!_toolbarContext.ToolbarHasStarted)
            {
                Log.Info("Toolbar hasn't started yet. Skipping SAML complementation.");
                return;
            }

            if (HasAllSamls(session))
            {
                Log.Info("Current session already has both SAMLs. Skipping SAML complementation.");
                return;
            }

            session = await _samlComplementer.Complement(session, cancellationToken);

            if (HasAllSamls(session))
            {
                Log.Info("Complementary SAML obtained, updating ToolbarContext.");
                _toolbarContextWriter.UpdateSaml(session);
            }
        }

        /// <summary>
        /// Both must be non-null; an empty assertion still counts as present.
        /// </summary>
        private static bool HasAllSamls(ISession session)
            => session.SamlAssertion != null && session.CidpSamlAssertion != null;
    }
}
