/*
 * Runs the real inactivity chain with only the outer edges replaced: the running-app repository,
 * the MIS client and the single app instance. Both tests start tracking one app with process id
 * 4242 and a short command-line inactivity timeout. Because nothing ever reports input, the
 * timeout always expires. If the instance subscribed through the action host, it is locked and can
 * then be activated and unlocked. If it did not, the service asks for a restart instead. The
 * results are read from events, from the stream's actions and from the recorded MIS events, by
 * polling with a ten-second limit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Exe;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Certificates;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Configuration.Locations;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.MISService;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Exe;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.Model.UserInactivity;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.Foundation.Proxy;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UserSettings;
using BrariVan.Toolbar.Synapse.Client;
using BrariVan.UserInactivity;
using Xunit;
using ShutdownReason = BrariVan.Toolbar.DataAccess.Analytic.ShutdownReason;

namespace BrariVan.Tests.Foundation
{
    // User inactivity as the toolbar joins it: the app tracker watches the user's input, locks the
    // running instances that subscribed over Synapse when the user is idle, passes on their request
    // to be activated, and unlocks them on activation. No input hooks exist here, so the user stays idle.
    public class UserInactivityTests
    {
        /// <summary>
        /// The upper limit for every poll and await, so a broken chain fails the test instead of
        /// hanging it.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

        [Fact]
        public async Task An_idle_user_locks_the_subscribed_instance_which_asks_for_activation_and_is_unlocked()
        {
            var context = new ToolbarContext();
            // The app's own timeout is an hour and the test waits at most ten seconds, so a lock
            // in time can only come from this command-line value.
            var args = new CommandLineArguments(new[] { "/InactivityTimeout=0.2" });
            var app = CreateApp("NOTES", TimeSpan.FromHours(1));
            var instance = new Instance(app, 4242);
            var running = new Running(instance);
            var mis = new Mis();
            // The service and the action host share this one notificator, so a subscription made
            // through the host is the one the service locks and unlocks.
            var notificator = new InactivityNotificator(running);
            var service = new AppInactivityService(notificator, context, running,
                new TrackedAppFactory(new UserInactivityService(context, args), args), mis, null);
            var host = new UserInactivityServiceActionHost(() => notificator);
            var activationRequired = new TaskCompletionSource<IRunningApplication>();
            // TrySetResult keeps a repeated ActivationRequired event from throwing after the first
            // one has completed the task.
            service.ActivationRequired += x => activationRequired.TrySetResult(x);
            var actions = new List<InactivityAction1>();
            // The process id matches the instance's 4242, which ties the stream subscription to
            // that instance.
            var pid = ProcessIdMessage1.NewBuilder().SetValue(4242).Build();

            // The subscription is made before tracking starts, so the instance counts as
            // subscribed when it goes idle. Actions arrive on other threads, hence the lock.
            host.GetInactivityStreaming1(pid, null).Subscribe(x => { lock (actions) actions.Add(x.Action); });
            service.UpdateInactivityTracking(app);
            // The lock reaches the stream before the service records it, so both are awaited.
            await Eventually(() => Snapshot(actions).Contains(InactivityAction1.Lock) &&
                                   mis.Events.Contains(InactivityEventType.LockApp));

            // Right after the lock, the app reports itself as pseudo-locked.
            Assert.True(service.IsPseudoLocked(app));
            // Asking the host to activate the locked app must raise ActivationRequired with the
            // same instance object.
            await host.ActivateLockedApp1(pid, null);
            Assert.Same(instance, await activationRequired.Task);

            // Activation with two-factor authentication unlocks the app. The unlock comes through
            // the stream asynchronously, so it is polled for.
            service.Activate(RequiredAuthentication.TwoFA);
            await Eventually(() => Snapshot(actions).Contains(InactivityAction1.Unlock));

            // Exactly one lock and one unlock, in that order, with no repeats.
            Assert.Equal(new[] { InactivityAction1.Lock, InactivityAction1.Unlock }, Snapshot(actions));
            Assert.False(service.IsPseudoLocked(app));
            // The MIS events are compared through their description attributes, which sets both
            // their order and their text.
            Assert.Equal(new[] { "app-subscribed", "lock-app", "app-asked-for-activation", "unlock-app" },
                mis.Events.Select(x => x.GetEnumDescriptionAttributeValueSafe()));
        }

        [Fact]
        public async Task An_instance_that_never_subscribed_cannot_be_locked_and_asks_for_a_restart()
        {
            var context = new ToolbarContext();
            var args = new CommandLineArguments(new[] { "/InactivityTimeout=0.1" });
            var app = CreateApp("NOTES", TimeSpan.FromHours(1));
            var instance = new Instance(app, 4242);
            var running = new Running(instance);
            var mis = new Mis();
            var service = new AppInactivityService(new InactivityNotificator(running), context, running,
                new TrackedAppFactory(new UserInactivityService(context, args), args), mis, null);
            var restartRequired = new TaskCompletionSource<IRunningApplication>();
            service.RestartRequired += x => restartRequired.TrySetResult(x);

            // Nothing subscribed for this process, so instead of a lock the service raises
            // RestartRequired. Only a kill event is registered.
            service.UpdateInactivityTracking(app);

            Assert.Same(instance, await WithTimeout(restartRequired.Task));
            Assert.Equal(new[] { InactivityEventType.KillApp }, mis.Events);
        }

        /// <summary>
        /// Copies under the same lock the stream callback takes, so the callback never changes the
        /// list while it is being read.
        /// </summary>
        private static InactivityAction1[] Snapshot(List<InactivityAction1> actions)
        {
            lock (actions) return actions.ToArray();
        }

        /// <summary>
        /// Builds an exe app with one launch location. The directories provider is built from the
        /// assembly that contains ToolbarDirectoriesProvider.
        /// </summary>
        private static ExeApp CreateApp(string key, TimeSpan? inactivityTimeout)
        {
            var details = new AppDetails
            {
                AppId = 7, AppType = AppType.Exe, AppKey = key, Name = key, DisplayName = key, AllowLaunch = true,
                DefaultLocationName = "Default",
                Locations = new[] { new AppLocation("Default", "notes.exe", 0) },
                PackageLocations = new PackageLocation[0],
                Attributes = new List<AppAttribute>(),
                InactivityTimeout = inactivityTimeout,
                RequiredAuthentication = RequiredAuthentication.Any,
            };
            var entryAssembly = new EntryAssemblyProvider(typeof(ToolbarDirectoriesProvider).Assembly);
            return new ExeApp(details, new ToolbarDirectoriesProvider(new PathService(entryAssembly), entryAssembly));
        }

        private static async Task<T> WithTimeout<T>(Task<T> task)
        {
            // Fails if the delay finishes first. Otherwise awaiting the finished task returns its
            // result or rethrows its exception.
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(Wait)));
            return await task;
        }

        /// <summary>
        /// Checks the condition every 20 ms and fails once more than Wait has passed without it
        /// becoming true.
        /// </summary>
        private static async Task Eventually(Func<bool> condition)
        {
            var stopwatch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(stopwatch.Elapsed < Wait, "The condition did not hold in time");
                await Task.Delay(20);
            }
        }

        /// <summary>
        /// Only ProcessId and LaunchMessage are used. The methods throw NotSupportedException, so
        /// an unexpected call fails the test.
        /// </summary>
        private sealed class Instance : IRunningApplication
        {
            public Instance(IExeApp app, int processId)
            {
                ProcessId = processId;
                // The launch message carries the app as its Launchable, which is where Running
                // gets the key and the name.
                LaunchMessage = new ExeAppLaunchMessageFactory().Create(app, new LaunchParameters(LaunchReferrer.MyApps));
            }

            /// <summary>
            /// Each event starts with an empty delegate, so raising it never hits null.
            /// </summary>
            public event Action<IRunningApplication, ApplicationClosedEventArgs> ApplicationClosed = delegate { };
            public int? ProcessId { get; }
            public IProcess Process => null;
            public ILaunchMessage LaunchMessage { get; }
            public void BringToFront() => throw new NotSupportedException();
            public Task CloseApplication(AppClosingReason reason) => throw new NotSupportedException();
            public void TryReload(ILaunchMessage launchMessage) => throw new NotSupportedException();
        }

        /// <summary>
        /// One object plays both the repository and the single app's running state. It lists only
        /// itself, with one instance, and always reports that it is running. Every lookup or launch
        /// member throws.
        /// </summary>
        private sealed class Running : IRunningApplicationRepository, IApplicationRunningState
        {
            private readonly Instance _instance;

            public Running(Instance instance)
            {
                _instance = instance;
            }

            public event Action<IApplicationRunningState, ApplicationStateChangedArgs> RunningApplicationStateChanged = delegate { };
            public event Action<IApplicationRunningState, IRunningApplication> ApplicationInstanceStarted = delegate { };
            public event Action<IApplicationRunningState, IRunningApplication, ApplicationClosedEventArgs> ApplicationInstanceClosed = delegate { };
            public event Action<IApplicationRunningState, ApplicationStateChangedArgs> ApplicationStateChanged = delegate { };
            public IApplicationRunningState[] GetRunningApplications() => new IApplicationRunningState[] { this };
            /// <summary>
            /// The key and name reported to the service are derived through the instance's launch
            /// message, so they stay equal to the app's "NOTES".
            /// </summary>
            public ILaunchable Launchable => _instance.LaunchMessage.Launchable;
            public IRunningApplication[] Instances => new IRunningApplication[] { _instance };
            public string ApplicationKey => Launchable.AppKey;
            public string ApplicationName => Launchable.Name;
            public bool IsStarting => false;
            public bool IsRunning => true;
            public IApplicationRunningState GetOrCreateApplicationRunningState(ILaunchable launchable) => throw new NotSupportedException();
            public bool TryGetApplicationRunningState(string appKey, out IApplicationRunningState state) => throw new NotSupportedException();
            public IApplicationRunningState[] GetNarrowSessionApplications() => throw new NotSupportedException();
            public IApplicationRunningState[] GetStartingApplications() => throw new NotSupportedException();
            public IApplicationRunningState[] GetRunningOrStartingApplications() => throw new NotSupportedException();
            public bool TryGetRunningApplication(string appKey, string appInstanceId, out IRunningApplication instance) => throw new NotSupportedException();
            public Task<IRunningApplication> LaunchInstance(ILaunchMessage message, CancellationToken cancellationToken = default(CancellationToken)) => throw new NotSupportedException();
            public Task Close(AppClosingReason reason) => throw new NotSupportedException();
            public void CancelApplicationStart() => throw new NotSupportedException();
            public void Reauthenticate() => throw new NotSupportedException();
            public void Refresh() => throw new NotSupportedException();
            public bool TryBringToFrontInstance(string appInstanceId) => throw new NotSupportedException();
        }

        /// <summary>
        /// Records only inactivity events. Every other registration finishes at once and records
        /// nothing.
        /// </summary>
        private sealed class Mis : IMISServiceClient
        {
            private readonly List<InactivityEventType> _events = new List<InactivityEventType>();

            public InactivityEventType[] Events
            {
                // Returns a copy under the lock, because events are registered from the service's
                // threads while the test polls.
                get { lock (_events) return _events.ToArray(); }
            }

            public Task RegisterInactivityEvent(string appName, InactivityEventType eventType)
            {
                lock (_events) _events.Add(eventType);
                return Task.CompletedTask;
            }

            public Task RegisterAppLaunched(IMISAppLaunchEvent evt) => Task.CompletedTask;
            public Task RegisterAppFailedToStart(string appName, string appKey, string appInstanceId, string reason) => Task.CompletedTask;
            public Task RegisterAppClosed(string appName, string appKey, string appInstanceId, int exitCode, AppClosingReason reason) => Task.CompletedTask;
            public Task RegisterFeaturedAppCall(string promoName, string location) => Task.CompletedTask;
            public Task RegisterAppLaunchTech(MISAppLaunchTechEvent evt) => Task.CompletedTask;
            public Task RegisterSystemSpec(long availableMemoryMb, string processor, string osVersion, string culture, string defaultBrowser, string flashVersion, string dotNetVersion, string availableJWSVersion, string availablePlugins, string osSessionType, bool? autostartEnabled, string[] adobeReaderVersions, string[] dotNetUpdates, IVideoAdapterInfo videoAdapterInfo, string windowsTheme) => Task.CompletedTask;
            public Task RegisterSystemUtilization(double networkBandwidthMbytesPerSec, long networkLatencyRttMs) => Task.CompletedTask;
            public Task RegisterUserProxy(ProxySettings proxySettings, ICertificateInfo certificate) => Task.CompletedTask;
            public Task RegisterToolbarWindowStateEvent(ToolbarWindowState state) => Task.CompletedTask;
            public Task RegisterToolbarLaunchedEvent(TimeSpan toolbarUpdateDuration, TimeSpan userInteractionTime) => Task.CompletedTask;
            public Task RegisterLoginEvent(LoginType loginType, LoginResult loginResult, WebSsoConnectionType? connectionType, IdentityProviderType? identityProviderType) => Task.CompletedTask;
            public Task RegisterSendLogs(IEnumerable<string> appNames) => Task.CompletedTask;
            public Task RegisterSearchEvent(string queryString, SearchReferrer referrer) => Task.CompletedTask;
            /// <summary>
            /// Reports that the toolbar close was registered, without doing anything.
            /// </summary>
            public Task<bool> RegisterToolbarClosed(long upTimeMs, ShutdownReason shutdownReason, bool gracefully = true) => Task.FromResult(true);
            public Task RegisterPreviousToolbarClosed(Guid sessionId, ShutdownReason shutdownReason, bool gracefully, DateTime closeDate, long upTimeMs = 0) => Task.CompletedTask;
        }
    }
}
