/*
 * Drives one login at a time. It asks the step factory for the first step, then keeps awaiting the
 * current step's NextStep and raises NextStep for each new step, so subscribers see every step.
 * The loop stops at the first step that reports IsTerminal and returns that step's context. A
 * lock-guarded flag rejects a second Run while one is active and is cleared in a finally block, so
 * a failed or cancelled run frees the machine for the next attempt.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Login.Core.Steps;
using BrariVan.Toolbar.Login.Core.Steps.Base;

namespace BrariVan.Toolbar.Login.Core
{
    public class AuthenticationStateMachine : IAuthenticationStateMachine
    {
        private static readonly ILog Log = LogManager.GetLogger<AuthenticationStateMachine>();

        /// <summary>
        /// Lock object for every read and write of _isRunning.
        /// </summary>
        private readonly object _sync = new object();
        private readonly IStepFactory _stepFactory;
        private bool _isRunning;

        public AuthenticationStateMachine(IStepFactory stepFactory)
        {
            _stepFactory = stepFactory;
        }

        /// <summary>
        /// Raised for the initial step and for each step after it, including the terminal one,
        /// before the loop checks IsTerminal.
        /// </summary>
        public event Action<IStep> NextStep;

        public async Task<AuthenticationContext> Run(AuthenticationContext authenticationContext, CancellationToken cancellationToken)
        {
            MarkAsRunningOrThrow();
            try
            {
                // A null context starts a fresh login with an editable username and login type.
                authenticationContext = authenticationContext ?? new AuthenticationContext();
                bool hasPassword = !string.IsNullOrEmpty(authenticationContext.Password);
                Log.Info($"Authentication state machine started. Username: '{authenticationContext.Username ?? "not set"}', Password provided: {hasPassword}");

                IStep step = _stepFactory.CreateInitializingStep(authenticationContext);
                Log.Debug("Initial step created: " + step.GetType().Name);
                OnOnNextStep(step);
                // A step that fails ends the run with its error; a step can complete only once, so
                // awaiting it again would never move on.
                while (!step.IsTerminal)
                {
                    try
                    {
                        Log.Debug("Waiting for " + step.GetType().Name + " to provide the next step...");
                        step = await step.NextStep(cancellationToken);
                        Log.Debug("Next step is " + step.GetType().Name + ".");
                        OnOnNextStep(step);
                    }
                    catch (TaskCanceledException ex)
                    {
                        // Cancellation is logged as a warning rather than an error and then
                        // rethrown to the caller.
                        Log.Warn("Authentication has been cancelled.", ex);
                        throw;
                    }
                    catch (OperationCanceledException ex)
                    {
                        Log.Warn("Authentication has been cancelled.", ex);
                        throw;
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Failed to transition to the next step.", ex);
                        throw;
                    }
                }
                Log.Info("Authentication state machine finished, terminal step reached.");
                return step.AuthenticationContext;
            }
            finally
            {
                lock (_sync)
                {
                    _isRunning = false;
                    Log.Debug("Authentication state machine stopped.");
                }
            }
        }

        /// <summary>
        /// The check and the set happen under one lock, so two concurrent Run calls cannot both
        /// pass; the second one gets InvalidOperationException.
        /// </summary>
        private void MarkAsRunningOrThrow()
        {
            lock (_sync)
            {
                if (_isRunning)
                {
                    throw new InvalidOperationException("Login is already in process.");
                }
                _isRunning = true;
            }
        }

        protected virtual void OnOnNextStep(IStep step)
        {
            Log.Info("Raising NextStep event for " + step.GetType().Name);
            NextStep?.Invoke(step);
        }
    }
}
