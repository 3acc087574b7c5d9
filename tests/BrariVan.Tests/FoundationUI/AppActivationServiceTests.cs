/*
 * Drives the real activation service and restart service against hand-written fakes. Inactivity
 * raises the two requests, and Launcher and Upgrade record what the service hands on to them. Each
 * outcome lands in a TaskCompletionSource or a field, so the async tests can await it. Every test
 * calls Start before raising an event. WithTimeout bounds each await, so a service that never
 * reacts fails the test instead of hanging it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Exe;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using BrariVan.Toolbar.Foundation.Model.UserInactivity;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.Foundation.UI.Services.AppActivationService;
using Xunit;

namespace BrariVan.Tests.FoundationUI
{
    // The activation service answers the inactivity service: an app that could not be locked is
    // restarted (closed, then launched again from its own launch message), and a locked app asks
    // for authentication before it is activated.
    public class AppActivationServiceTests
    {
        /// <summary>
        /// Upper bound for awaiting the service's asynchronous reaction; it is reached only when
        /// the expected fake call never happens.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
        private readonly Inactivity _inactivity = new Inactivity();
        private readonly Upgrade _upgrade = new Upgrade();
        private readonly Launcher _launcher = new Launcher();

        [Fact]
        public async Task An_app_that_could_not_be_locked_is_closed_and_launched_again_at_its_location()
        {
            // The app is running at the non-default location "Second", so the test can show that
            // the relaunch keeps that location rather than falling back to "Default".
            var app = new RunningApp(Message("Notes", "Second"));
            await Start();

            _inactivity.RaiseRestartRequired(app);

            // Completes when the restart reaches the launchable overload of
            // LaunchAppWithErrorHandling; any other launch overload would throw instead.
            var launch = await _launcher.Launched.Task.WithTimeout(Wait);
            // RunningApp.CloseApplication stores the reason it was given, so this shows the app
            // was closed and with which reason.
            Assert.Equal(AppClosingReason.No, app.ClosedWith);
            Assert.Same(app.LaunchMessage.Launchable, launch.launchable);
            Assert.Equal("Second", launch.parameters.LocationName);
        }

        [Fact]
        public async Task A_locked_app_asks_for_authentication_and_a_cancel_is_reported_back()
        {
            var app = new RunningApp(Message("Notes", "Default"));
            // Upgrade will return an already cancelled task, which stands for the user dismissing
            // the authentication prompt.
            _upgrade.Cancel = true;
            await Start();

            _inactivity.RaiseActivationRequired(app);

            // The cancel reaches the fake through ActivationCanceled, which completes Cancelled
            // with the same running app.
            Assert.Same(app, await _inactivity.Cancelled.Task.WithTimeout(Wait));
            Assert.Equal(AuthenticationReason.ActivateLockedApp, _upgrade.Reason);
            // The params array must hold exactly the one locked app's launchable.
            Assert.Equal(new[] { app.LaunchMessage.Launchable }, _upgrade.Apps);
        }

        private Task Start()
        {
            // Builds the service with a real RestartAppService over the fake launcher, so a
            // restart reaches Launcher through that service; the returned task is the
            // initialization each test awaits.
            return ((IToolbarApplicationService)new AppActivationService(_inactivity, _upgrade, new RestartAppService(_launcher))).Initialize();
        }

        /// <summary>
        /// Builds a real launch message for an Exe app with two locations; locationName selects
        /// which of them the message's launch parameters carry.
        /// </summary>
        private static ILaunchMessage Message(string key, string locationName)
        {
            var details = new AppDetails
            {
                AppId = 7,
                AppType = AppType.Exe,
                AppKey = key,
                Name = key,
                DisplayName = key,
                AllowLaunch = true,
                DefaultLocationName = "Default",
                Locations = new[] { new AppLocation("Default", "/bin/true", 0), new AppLocation("Second", "/bin/true", 1) },
                PackageLocations = new PackageLocation[0],
                Attributes = new List<AppAttribute>(),
            };
            // Directories are resolved against the assembly that holds ToolbarDirectoriesProvider;
            // the "/bin/true" paths are never started, because launching goes to the fake.
            var entryAssembly = new EntryAssemblyProvider(typeof(ToolbarDirectoriesProvider).Assembly);
            var app = new ExeApp(details, new ToolbarDirectoriesProvider(new PathService(entryAssembly), entryAssembly));
            // The location name ends up in LaunchParameters.LocationName, which the restart test
            // reads back from the relaunch.
            return new ExeAppLaunchMessageFactory().Create(app, new LaunchParameters(LaunchReferrer.MyApps, locationName: locationName));
        }

        /// <summary>
        /// Minimal running app: only LaunchMessage and CloseApplication carry behaviour; the other
        /// members are no-ops or null.
        /// </summary>
        private sealed class RunningApp : IRunningApplication
        {
            public RunningApp(ILaunchMessage launchMessage) => LaunchMessage = launchMessage;

            /// <summary>
            /// Stays null until CloseApplication runs, so a value here proves that the service
            /// closed the app.
            /// </summary>
            public AppClosingReason? ClosedWith { get; private set; }
            public int? ProcessId => null;
            public IProcess Process => null;
            public ILaunchMessage LaunchMessage { get; }
            public void BringToFront() { }
            public void TryReload(ILaunchMessage launchMessage) { }
            public event Action<IRunningApplication, ApplicationClosedEventArgs> ApplicationClosed = delegate { };

            public Task CloseApplication(AppClosingReason reason)
            {
                ClosedWith = reason;
                return Task.FromResult(0);
            }
        }

        /// <summary>
        /// Only the launchable overload of LaunchAppWithErrorHandling is supported; every other
        /// member throws NotSupportedException, so a call through them fails the test.
        /// </summary>
        private sealed class Launcher : ILaunchService
        {
            /// <summary>
            /// TrySetResult keeps the first launch and silently ignores any later one instead of
            /// throwing.
            /// </summary>
            public readonly TaskCompletionSource<(ILaunchable launchable, LaunchParameters parameters)> Launched =
                new TaskCompletionSource<(ILaunchable, LaunchParameters)>();

            public Task<Exception> LaunchAppWithErrorHandling(ILaunchable launchable, LaunchParameters launchParameters)
            {
                Launched.TrySetResult((launchable, launchParameters));
                // A null exception stands for a launch that succeeded.
                return Task.FromResult<Exception>(null);
            }

            public Task<IRunningApplication> LaunchApp(ILaunchable launchable, LaunchParameters launchParameters) => throw new NotSupportedException();
            public Task<IRunningApplication> LaunchApp(string appKey, LaunchParameters launchParameters) => throw new NotSupportedException();
            public Task<Task<Exception>> StartAppLaunchWithErrorHandling(ILaunchable launchable, LaunchParameters launchParameters) => throw new NotSupportedException();
            public Task<Exception> LaunchAppWithErrorHandling(string appKey, LaunchParameters launchParameters) => throw new NotSupportedException();
        }

        /// <summary>
        /// Records the reason and the apps of the last authentication request; Cancel chooses
        /// between success and cancellation.
        /// </summary>
        private sealed class Upgrade : IUpgradeAuthenticationService
        {
            public bool Cancel;
            public AuthenticationReason? Reason;
            public ILaunchable[] Apps;

            public Task UpgradeAuthentication(CancellationToken cancellationToken, AuthenticationReason reason, params ILaunchable[] apps)
            {
                Reason = reason;
                Apps = apps;
                // A token created already cancelled gives a task in the Canceled state, as a
                // dismissed prompt would.
                return Cancel ? Task.FromCanceled(new CancellationToken(true)) : Task.FromResult(0);
            }

            /// <summary>
            /// The overload with a progress tracker forwards to the one above, so the recording is
            /// the same whichever overload the service calls.
            /// </summary>
            public Task UpgradeAuthentication(CancellationToken cancellationToken, AuthenticationReason reason, ISplashScreenProgressTracker progressTracker, params ILaunchable[] apps)
                => UpgradeAuthentication(cancellationToken, reason, apps);
        }

        private sealed class Inactivity : IAppInactivityService
        {
            /// <summary>
            /// Completed by ActivationCanceled; TrySetResult keeps only the first cancelled app.
            /// </summary>
            public readonly TaskCompletionSource<IRunningApplication> Cancelled = new TaskCompletionSource<IRunningApplication>();

            /// <summary>
            /// Both events start with an empty delegate, so raising them before any subscriber
            /// exists does not throw a NullReferenceException.
            /// </summary>
            public event Action<IRunningApplication> ActivationRequired = delegate { };
            public event Action<IRunningApplication> RestartRequired = delegate { };

            public void RaiseActivationRequired(IRunningApplication app) => ActivationRequired(app);
            public void RaiseRestartRequired(IRunningApplication app) => RestartRequired(app);

            public void ActivationCanceled(IRunningApplication runningApplication) => Cancelled.TrySetResult(runningApplication);
            public void Activate(RequiredAuthentication authenticationLevel) { }
            public void UpdateInactivityTracking(ILaunchable app) { }
            /// <summary>
            /// No app counts as pseudo-locked; the remaining tracking members are no-ops.
            /// </summary>
            public bool IsPseudoLocked(ILaunchable app) => false;
            public void PauseInactivityTracking(IRunningApplication runningApplication) { }
            public void ResumeInactivityTracking(IRunningApplication runningApplication) { }
        }
    }

    internal static class TaskTimeoutExtensions
    {
        public static async Task<T> WithTimeout<T>(this Task<T> task, TimeSpan timeout)
        {
            // WhenAny returns whichever task finishes first; when that is the delay, the wait
            // failed. For example, a launch that never comes throws after ten seconds. Otherwise
            // the second await returns the result or rethrows the task's own exception.
            if (await Task.WhenAny(task, Task.Delay(timeout)) != task)
                throw new TimeoutException();
            return await task;
        }
    }
}
