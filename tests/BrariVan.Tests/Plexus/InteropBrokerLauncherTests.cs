using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation.Model.Plexus;
using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Xunit;

namespace BrariVan.Tests.Plexus
{
    // The toolbar starts the interop broker, waits for its connection settings, then brings up the
    // Plexus-Synapse bridge; the broker process, the settings initializer and the bridge are the
    // test's.
    public class InteropBrokerLauncherTests
    {
        private readonly ToolbarContext _context = new ToolbarContext();
        private readonly Broker _broker = new Broker();
        private readonly Settings _settings = new Settings();
        private readonly Bridge _bridge = new Bridge();

        private InteropBrokerLauncher CreateLauncher() => new InteropBrokerLauncher(_context, _settings, _broker, () => _bridge);

        [Fact]
        public async Task The_broker_starts_the_bridge_once_its_settings_are_ready_and_closes_with_the_toolbar()
        {
            var launcher = CreateLauncher();
            // Completed before Launch, so settings initialization finishes at once.
            _settings.Ready.SetResult(true);

            await launcher.Launch(new Progress<IProgressStatus>());

            Assert.True(launcher.IsBrokerRunning);
            Assert.True(_settings.Launched);
            Assert.True(_bridge.ConnectionRequested);
            // Shutting the toolbar context down is what closes the broker here, with
            // ToolbarClosing as the reason.
            await _context.OnToolbarShutdown();
            Assert.Equal(AppClosingReason.ToolbarClosing, _broker.App.ClosedWith);
        }

        [Fact]
        public async Task A_broker_that_exits_before_its_settings_are_ready_fails_the_launch_with_its_exit_code()
        {
            var launcher = CreateLauncher();
            // Not awaited yet: the launch keeps waiting on settings that this test never makes
            // ready.
            var launch = launcher.Launch(new Progress<IProgressStatus>());

            // Exit raises ApplicationClosed with code 3 while the launch is still waiting. The
            // launcher is expected to cancel settings initialization and fail with that code.
            _broker.App.Exit(3);

            var error = await Assert.ThrowsAsync<InvalidOperationException>(() => launch);
            Assert.Contains("closed with code 3", error.Message);
            Assert.True(_settings.Cancelled);
            Assert.False(launcher.IsBrokerRunning);
            Assert.False(_bridge.ConnectionRequested);
        }

        [Fact]
        public async Task A_bridge_that_fails_to_connect_leaves_the_broker_running()
        {
            var launcher = CreateLauncher();
            _settings.Ready.SetResult(true);
            // GetInteropConnectionAsync is not an async method, so this failure is thrown at the
            // call itself rather than carried in a task.
            _bridge.Failure = new InvalidOperationException("no Synapse");

            // Awaited without an assertion, so Launch must complete without throwing even though
            // the bridge failed.
            await launcher.Launch(new Progress<IProgressStatus>());

            Assert.True(launcher.IsBrokerRunning);
            Assert.Null(_broker.App.ClosedWith);
        }

        private sealed class Broker : IPlexusBrokerLauncher
        {
            public readonly BrokerApp App = new BrokerApp();

            public Task<IRunningApplication> Launch(IProgress<IProgressStatus> progress, global::Plexus.UniqueId toolbarPlexusInstanceId) => Task.FromResult<IRunningApplication>(App);
        }

        private sealed class Settings : IInteropConnectionSettingsInitializer
        {
            public readonly TaskCompletionSource<bool> Ready = new TaskCompletionSource<bool>();
            public bool Launched;
            public bool Cancelled;

            public async Task InitializeAsync(global::Plexus.UniqueId toolbarInstanceId, CancellationToken cancellationToken)
            {
                // The callback records the cancel and cancels Ready. TrySetCanceled does nothing
                // if Ready has already completed, and disposing the registration stops a later
                // cancellation from firing it.
                using (cancellationToken.Register(() => { Cancelled = true; Ready.TrySetCanceled(); }))
                {
                    await Ready.Task;
                }
            }

            public void BrokerLaunched() => Launched = true;
        }

        private sealed class Bridge : IBridgeController
        {
            public bool ConnectionRequested;
            public Exception Failure;

            public Task ListenAsync() => Task.FromResult(0);

            public Task<IInteropConnection> GetInteropConnectionAsync()
            {
                ConnectionRequested = true;
                if (Failure != null)
                {
                    throw Failure;
                }
                return Task.FromResult<IInteropConnection>(null);
            }

            public IInteropConnection ActiveInteropConnection => null;
        }

        private sealed class BrokerApp : IRunningApplication
        {
            public AppClosingReason? ClosedWith { get; private set; }
            public int? ProcessId => null;
            public IProcess Process => null;
            public ILaunchMessage LaunchMessage => null;
            public void BringToFront() { }
            public void TryReload(ILaunchMessage launchMessage) { }
            /// <summary>
            /// Starts with an empty handler, so raising the event needs no null check.
            /// </summary>
            public event Action<IRunningApplication, ApplicationClosedEventArgs> ApplicationClosed = delegate { };

            /// <summary>
            /// Closes with reason No and the given exit code, as a process that ended on its own
            /// would.
            /// </summary>
            public void Exit(int exitCode) => ApplicationClosed(this, new ApplicationClosedEventArgs(exitCode, AppClosingReason.No));

            public Task CloseApplication(AppClosingReason reason)
            {
                // Records the reason without closing anything; ClosedWith stays null until this is
                // called.
                ClosedWith = reason;
                return Task.FromResult(0);
            }
        }
    }
}
