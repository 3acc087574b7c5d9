/*
 * Performs bulk operations over the apps held by the repository: closing running apps that match a
 * predicate, re-authenticating running web apps, and cancelling starting apps and then waiting for
 * their startup to end. CloseRunningApps is an iterator, so apps are fetched, their starts
 * cancelled and their instances asked to close only as the caller enumerates the returned tasks.
 * Waiting for cancellation polls every 100 milliseconds using an injected delay and stopwatch, and
 * gives up after ten seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.Foundation.Time;

namespace BrariVan.Toolbar.Foundation.Model.RunningApplication
{
    internal class RunningApplicationService : IRunningApplicationService
    {
        private static readonly ILog Log = LogManager.GetLogger<RunningApplicationService>();

        private readonly IRunningApplicationRepository _runningApplicationRepository;
        private readonly ITimedTaskFactory _timedTaskFactory;
        private readonly ITimerFactory _timerFactory;

        public RunningApplicationService(
            IRunningApplicationRepository runningApplicationRepository,
            ITimedTaskFactory timedTaskFactory,
            ITimerFactory timerFactory)
        {
            _runningApplicationRepository = runningApplicationRepository;
            _timedTaskFactory = timedTaskFactory;
            _timerFactory = timerFactory;
        }

        /// <summary>
        /// Closes all running apps that satisfy given predicate
        /// </summary>
        /// <param name="reason"></param>
        /// <param name="shouldClosePredicate"></param>
        /// <returns>Enumerable of task of closing applications</returns>
        public IEnumerable<Task<IRunningApplication>> CloseRunningApps(
            AppClosingReason reason,
            Predicate<ILaunchable> shouldClosePredicate = null)
        {
            // A null predicate selects every running app.
            shouldClosePredicate = shouldClosePredicate ?? (x => true);

            var runningApps = _runningApplicationRepository.GetRunningApplications();
            foreach (var appState in runningApps)
            {
                var app = appState.Launchable;
                if (shouldClosePredicate(app))
                {
                    Log.InfoFormat("Closing application {0}", app);
                    // Any pending start of the app is cancelled before its existing instances are
                    // closed.
                    appState.CancelApplicationStart();
                    foreach (var runningApp in appState.Instances)
                    {
                        // ContinueWith runs whatever the outcome of the close, so each yielded
                        // task completes with the instance even if closing faulted. An enumeration
                        // that is never iterated closes nothing.
                        yield return runningApp.CloseApplication(reason)
                            .ContinueWith(x => runningApp);
                    }
                }
            }
        }

        public Task ReauthenticateWebApps()
        {
            Log.Debug("Retrieving list of running applications");
            var runningAppStates = _runningApplicationRepository.GetRunningApplications();

            Log.DebugFormat("Retrieved {0} applications", runningAppStates.Length);

            runningAppStates
                .Where((state) => state.Launchable.IsWebApp)
                .ForEach((state) =>
                {
                    state.Reauthenticate();
                });

            // Reauthenticate is called synchronously for each running web app, so the returned
            // task is already complete.
            return TaskHelper.CompletedTask;
        }

        /// <summary>
        /// Cancels startup of all starting apps that satisfy given predicate
        /// </summary>
        /// <param name="shouldCancelPredicate"></param>
        /// <returns></returns>
        public async Task CancelStartingApps(Func<ILaunchable, bool> shouldCancelPredicate = null)
        {
            var startingApps = _runningApplicationRepository.GetStartingApplications()
                .Where(x => shouldCancelPredicate?.Invoke(x.Launchable) ?? true).ToArray();
            startingApps.ForEach(a => a.CancelApplicationStart());

            var startingAppKeysListString = string.Join(", ", startingApps.Select(x => x.ApplicationKey));
            Log.InfoFormat("Requested cancellation of startup of {0} starting apps: {1}. Waiting for cancellation completion...", startingApps.Length, startingAppKeysListString);
            var timeout = TimeSpan.FromSeconds(10);

            var stopwatch = _timerFactory.CreateStopwatch();
            stopwatch.Start();
            // The loop ends when none of the selected apps is still starting or when ten seconds
            // have passed. For example, an app that keeps starting stops the wait after roughly
            // one hundred 100-millisecond delays, and no error is raised.
            while (startingApps.Any(x => x.IsStarting) && stopwatch.Elapsed < timeout)
            {
                await _timedTaskFactory.Delay(TimeSpan.FromMilliseconds(100));
            }
            stopwatch.Stop();

            Log.InfoFormat("Cancelled startup of {0} starting apps: {1}", startingApps.Length, startingAppKeysListString);
        }
        
        /// <summary>
        /// Checks the repository's current starting apps, not the set chosen by an earlier
        /// cancellation.
        /// </summary>
        internal bool HasStartingApplications(Func<IApplicationRunningState, bool> predicate) => _runningApplicationRepository.GetStartingApplications().Any(predicate);
    }
}
