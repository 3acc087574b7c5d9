/*
 * Checks that the running-applications monitoring step keeps Lite up while placeholder app keys
 * remain, and shuts it down when they are gone or when the cut-off point has passed. One
 * FakeToolbar stands in for every service the step takes, so the events the step listens to, the
 * app lists it sends and the shutdown it asks for all meet on one object. A test raises the fake's
 * events and then awaits the TaskCompletionSource the fake completes, each await bounded by Within
 * so that a call that never comes fails the test instead of hanging it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.Lite;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.Model.SessionExpiry;
using BrariVan.Toolbar.Foundation.UserSettings;
using BrariVan.Toolbar.Lite.Model.Configuration;
using BrariVan.Toolbar.Lite.Services;
using BrariVan.Toolbar.Lite.Services.AppLauncher;
using BrariVan.Toolbar.Lite.Workflow.Startup.Steps;
using Xunit;

namespace BrariVan.Tests.Lite
{
    /// <summary>Lite stays up while apps or placeholders remain, and quits when the last goes or at the cut-off point.</summary>
    public class LiteRunningApplicationsMonitoringTests
    {
        /// <summary>
        /// Bound on every await in this class: a step that never reacts fails after ten seconds.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

        [Fact]
        public async Task Placeholders_keep_Lite_up_and_it_quits_when_the_last_one_goes()
        {
            // The cut-off is an hour ahead so the cut-off shutdown cannot fire here, and the one
            // placeholder is what keeps Lite up.
            var toolbar = new FakeToolbar(DateTimeOffset.UtcNow.AddHours(1)) { PlaceHolders = new[] { "app.one" } };
            await toolbar.CreateStep().Perform(null, null);

            // The test expects the step to answer this event by reading GetPlaceHoldersAppKeys and
            // passing the keys to SendApps, which completes Sent.
            toolbar.RaisePlaceHoldersChanged();
            Assert.Equal(new[] { "app.one" }, await Within(toolbar.Sent.Task));
            // Checked straight after the send: a shutdown already asked for would show as a
            // completed task.
            Assert.False(toolbar.Shutdown.Task.IsCompleted);

            // The list is emptied before the event is raised; with "app.one" still listed, the
            // test expects no shutdown and Within would fail after ten seconds.
            toolbar.PlaceHolders = new string[0];
            toolbar.RaiseLaunchFailed();
            Assert.Equal(ShutdownReason.LiteShutdownAfterAllAppsHaveBeenClosed, await Within(toolbar.Shutdown.Task));
        }

        [Fact]
        public async Task A_cut_off_point_already_passed_shuts_Lite_down_at_once()
        {
            // The cut-off lies a minute in the past while a placeholder is still listed, so the
            // only reason for shutting down is the cut-off, not an empty list.
            var toolbar = new FakeToolbar(DateTimeOffset.UtcNow.AddMinutes(-1)) { PlaceHolders = new[] { "app.one" } };
            await toolbar.CreateStep().Perform(null, null);

            Assert.Equal(ShutdownReason.LiteShutdownOnCutOff, await Within(toolbar.Shutdown.Task));
        }

        /// <summary>
        /// Awaits a task, but for at most Wait.
        /// </summary>
        private static async Task<T> Within<T>(Task<T> task)
        {
            // WhenAny returns whichever task ends first; if the delay wins, Assert.Same fails.
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(Wait)));
            // Awaited again to return the result or rethrow the task's exception.
            return await task;
        }

        /// <summary>
        /// Implements all six interfaces so CreateStep can hand this one object to every
        /// constructor parameter of the step.
        /// </summary>
        private sealed class FakeToolbar : IRunningApplicationRepository, IInternalShutdownService, IShutdownCheckService,
            IAppLauncherService, IAppPlaceHolderService, IMainToolbarClient
        {
            private readonly DateTimeOffset _cutOff;

            public FakeToolbar(DateTimeOffset cutOff) => _cutOff = cutOff;

            /// <summary>
            /// Settable so a test can change what GetPlaceHoldersAppKeys returns between two
            /// events.
            /// </summary>
            public string[] PlaceHolders { get; set; } = new string[0];
            /// <summary>
            /// TrySetResult keeps the first call's value; later calls neither overwrite it nor
            /// throw.
            /// </summary>
            public TaskCompletionSource<string[]> Sent { get; } = new TaskCompletionSource<string[]>();
            public TaskCompletionSource<ShutdownReason> Shutdown { get; } = new TaskCompletionSource<ShutdownReason>();

            /// <summary>
            /// Two of the parameters take factories, given here as lambdas returning this.
            /// </summary>
            public RunningApplicationsMonitoringStep CreateStep() =>
                new RunningApplicationsMonitoringStep(this, () => this, () => this, this, this, this);

            /// <summary>
            /// Events can only be invoked inside the declaring class, so tests raise them through
            /// these helpers.
            /// </summary>
            public void RaisePlaceHoldersChanged() => PlaceHoldersChanged();
            public void RaiseLaunchFailed() => LaunchFailed();

            /// <summary>
            /// Every event starts with an empty delegate so invoking it never meets null.
            /// </summary>
            public event Action<IApplicationRunningState, ApplicationStateChangedArgs> RunningApplicationStateChanged = delegate { };
            public event Action<IApplicationRunningState, IRunningApplication> ApplicationInstanceStarted = delegate { };
            public event Action<IApplicationRunningState, IRunningApplication, ApplicationClosedEventArgs> ApplicationInstanceClosed = delegate { };
            /// <summary>
            /// Members outside the tested path throw NotSupportedException, so any call to them
            /// ends the test with an error.
            /// </summary>
            public IApplicationRunningState GetOrCreateApplicationRunningState(ILaunchable launchable) => throw new NotSupportedException();
            public bool TryGetApplicationRunningState(string appKey, out IApplicationRunningState state) => throw new NotSupportedException();
            /// <summary>
            /// No running or starting applications, so only the placeholders can keep Lite up.
            /// </summary>
            public IApplicationRunningState[] GetRunningApplications() => new IApplicationRunningState[0];
            public IApplicationRunningState[] GetNarrowSessionApplications() => throw new NotSupportedException();
            public IApplicationRunningState[] GetStartingApplications() => new IApplicationRunningState[0];
            public IApplicationRunningState[] GetRunningOrStartingApplications() => throw new NotSupportedException();
            public bool TryGetRunningApplication(string appKey, string appInstanceId, out IRunningApplication instance) => throw new NotSupportedException();

            /// <summary>
            /// Records only the reason; both callbacks are ignored and the returned task is already
            /// complete.
            /// </summary>
            public Task ShutdownAsync(ShutdownReason shutdownReason, Func<Task> actionBeforeShutdownSteps = null, Func<Task> actionBeforeExit = null)
            {
                Shutdown.TrySetResult(shutdownReason);
                return Task.CompletedTask;
            }

            /// <summary>
            /// Always the value given to the constructor.
            /// </summary>
            public DateTimeOffset GetNextCutOffPoint() => _cutOff;

            public Task LaunchAsync(string[] args) => throw new NotSupportedException();
            public Task LaunchInArea(UiKey areadId, string appKey, ILiteCommandLineArguments commandLineParameters) => throw new NotSupportedException();
            /// <summary>
            /// Already complete, so nothing waits on a launch in progress.
            /// </summary>
            public Task Launching => Task.CompletedTask;
            public event Action<UiKey, string, ILiteCommandLineArguments> LaunchSucceeded = delegate { };
            public event Action LaunchFailed = delegate { };

            public event Action PlaceHoldersChanged = delegate { };
            public IEnumerable<string> GetPlaceHoldersAppKeys() => PlaceHolders;
            public Task CloseScreen() => throw new NotSupportedException();
            public Task ShowSessionExpiredScreen() => throw new NotSupportedException();

            public event Action<LiteMessage> OnMessage = delegate { };
            public void Initialize() => throw new NotSupportedException();
            public void Restart() => throw new NotSupportedException();
            /// <summary>
            /// Completes Sent with the keys of the first call.
            /// </summary>
            public void SendApps(string[] appKeys) => Sent.TrySetResult(appKeys);
        }
    }
}
