/*
 * Runs web-based transparent authentication under a time limit; if the limit passes, the flow
 * switches to interactive login type selection. The limit comes from the IwaTimeoutSec
 * command-line argument and defaults to 20 seconds.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Login.Core.Steps.Base;

namespace BrariVan.Toolbar.Login.Core.Steps.Common
{
    public class TransparentAuthenticationStep : WebBasedStep
    {
        private static readonly ILog Log = LogManager.GetLogger<TransparentAuthenticationStep>();
        private const int DefaultTimeout = 20;

        private readonly TimeSpan _timeout;

        public TransparentAuthenticationStep(IStepFactory stepFactory,
            AuthenticationContext authenticationContext,
            ISamlAssertionParser samlAssertionParser,
            ICommandLineArguments commandLineArguments)
            : base(stepFactory, authenticationContext, samlAssertionParser)
        {
            // Example: an IwaTimeoutSec of 5 gives a 5-second limit; when the argument is absent,
            // the limit is 20 seconds.
            int seconds = commandLineArguments.IwaTimeoutSec ?? DefaultTimeout;
            _timeout = TimeSpan.FromSeconds(seconds);
        }

        public override Task<Step> NextStep(CancellationToken cancellationToken)
        {
            // The timer starts on each call and its continuation runs on the default scheduler.
            // Cancelling the token cancels the delay, so OnTimeout does not fire; once the delay
            // elapses without cancellation, OnTimeout runs. The task from base.NextStep is
            // returned unchanged.
            Task.Delay(_timeout, cancellationToken).ContinueWith(t => { if (!t.IsCanceled) OnTimeout(); }, TaskScheduler.Default);
            return base.NextStep(cancellationToken);
        }

        private void OnTimeout()
        {
            Log.Info($"Transparent authentication step timed out after {_timeout.TotalSeconds} seconds. Transitioning to SelectLoginTypeStep.");
            var selectLoginTypeStep = _stepFactory.CreateSelectLoginTypeStep(AuthenticationContext);
            TransitionToNextStep(selectLoginTypeStep);
        }
    }
}
