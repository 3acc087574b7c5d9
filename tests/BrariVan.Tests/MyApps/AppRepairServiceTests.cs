/*
 * Runs AppRepairService against a real temporary folder tree and small fakes to check repairing
 * and removing the app with key calc. The constructor creates apps/calc/bin, apps/calc-2.0 and
 * apps/calculator under a unique temp root, and Dispose deletes the whole tree. A running app is
 * closed with a reason only when killIfRunning allows it; otherwise the call throws before
 * anything changes. Repair deletes folders, while Remove goes through the apps cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppRepair;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Model.AppRepair;
using BrariVan.Tests.Foundation;
using Xunit;

namespace BrariVan.Tests.MyApps
{
    // 037's AppRepairService as the toolbar's repair and remove commands call it: a running app is
    // closed (or the call refused), then its install folders are deleted or the app uninstalled.
    public class AppRepairServiceTests : IDisposable
    {
        /// <summary>
        /// A new Guid for each test instance keeps runs from sharing folders.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "app-repair-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// This stands for calc's running state; its recorded Close calls show whether the app was
        /// closed and why.
        /// </summary>
        private readonly ToolbarUpdaterTests.Fake<IApplicationRunningState> _running = new ToolbarUpdaterTests.Fake<IApplicationRunningState>();
        private readonly ToolbarUpdaterTests.Fake<IAppsCache> _cache = new ToolbarUpdaterTests.Fake<IAppsCache>();

        // Tracks the apps that run: TryGet has an out parameter, which the generic fake can't set.
        private sealed class Running : IRunningApplicationRepository
        {
            private readonly Dictionary<string, IApplicationRunningState> _states = new Dictionary<string, IApplicationRunningState>();
            /// <summary>
            /// A null state leaves calc out, so TryGet returns false and the app counts as stopped.
            /// </summary>
            public Running(string appKey, IApplicationRunningState state) { if (state != null) _states[appKey] = state; }
            public bool TryGetApplicationRunningState(string appKey, out IApplicationRunningState state) => _states.TryGetValue(appKey, out state);
            /// <summary>
            /// Members these paths are not expected to use throw, so any call to them fails the
            /// test.
            /// </summary>
            public IApplicationRunningState GetOrCreateApplicationRunningState(ILaunchable launchable) => throw new NotSupportedException();
            public IApplicationRunningState[] GetRunningApplications() => throw new NotSupportedException();
            public IApplicationRunningState[] GetNarrowSessionApplications() => throw new NotSupportedException();
            public IApplicationRunningState[] GetStartingApplications() => throw new NotSupportedException();
            public IApplicationRunningState[] GetRunningOrStartingApplications() => throw new NotSupportedException();
            public bool TryGetRunningApplication(string appKey, string appInstanceId, out IRunningApplication application) => throw new NotSupportedException();
            public event Action<IApplicationRunningState, ApplicationStateChangedArgs> RunningApplicationStateChanged { add { } remove { } }
            public event Action<IApplicationRunningState, IRunningApplication> ApplicationInstanceStarted { add { } remove { } }
            public event Action<IApplicationRunningState, IRunningApplication, ApplicationClosedEventArgs> ApplicationInstanceClosed { add { } remove { } }
        }

        public AppRepairServiceTests()
        {
            Directory.CreateDirectory(Path.Combine(_root, "apps", "calc", "bin"));
            Directory.CreateDirectory(Path.Combine(_root, "apps", "calc-2.0"));
            Directory.CreateDirectory(Path.Combine(_root, "apps", "calculator"));
            // IsRunning reports true, so calc counts as running whenever the repository holds its
            // state.
            _running.Returns("IsRunning", true);
        }

        public void Dispose() => Directory.Delete(_root, true);

        /// <summary>
        /// running false builds a repository without calc, which is how a stopped app is modelled.
        /// </summary>
        private IAppRepairService Service(bool running = true)
        {
            // GetApplicationDirectory maps an app key to apps/<key> under the root, and the temp
            // directory is also under the root, so Dispose removes everything.
            var directories = new ToolbarUpdaterTests.Fake<IToolbarDirectoriesProvider>()
                .On("GetApplicationDirectory", a => Path.Combine(_root, "apps", (string)a[0]))
                .Returns("RootTempDirectory", Path.Combine(_root, "temp"));
            var fileSystem = new FileSystem();
            return new AppRepairService(directories.Object, new Running("calc", running ? _running.Object : null),
                null, _cache.Object, fileSystem, null, new IoRetryService(fileSystem), null);
        }

        /// <summary>
        /// Every fake app has key calc, name Calc and the given type.
        /// </summary>
        private static IToolbarApp App(AppType type) =>
            new ToolbarUpdaterTests.Fake<IToolbarApp>().Returns("AppKey", "calc").Returns("Name", "Calc").Returns("Type", type).Object;

        [Fact]
        public async Task Repairing_a_running_exe_app_closes_it_then_deletes_its_folder_and_versioned_siblings_only()
        {
            await Service().Repair(App(AppType.Exe), killIfRunning: true);

            Assert.Equal(new object[] { AppClosingReason.RepairingApp }, Assert.Single(_running.Args("Close")));
            // calc-2.0 goes with calc, while calculator, which only starts with the same letters,
            // stays.
            Assert.False(Directory.Exists(Path.Combine(_root, "apps", "calc")));
            Assert.False(Directory.Exists(Path.Combine(_root, "apps", "calc-2.0")));
            Assert.True(Directory.Exists(Path.Combine(_root, "apps", "calculator")));
            // Repair never touches the apps cache.
            Assert.Empty(_cache.Calls);
        }

        [Fact]
        public async Task Removing_closes_a_running_app_as_removed_and_uninstalls_it_and_a_stopped_app_is_uninstalled_at_once()
        {
            await Service().Remove(App(AppType.Exe), killIfRunning: true);
            Assert.Equal(new object[] { AppClosingReason.RemovingApp }, Assert.Single(_running.Args("Close")));
            Assert.Equal(new[] { "RemoveAndUninstallApp calc" }, _cache.Calls);

            // This service has no calc in its running repository, so killIfRunning false is
            // enough. The only Close is still the one from the first call, and the cache gets a
            // second uninstall.
            await Service(running: false).Remove(App(AppType.Exe), killIfRunning: false);
            Assert.Single(_running.Args("Close"));
            Assert.Equal(2, _cache.Args("RemoveAndUninstallApp").Count);
        }

        [Fact]
        public async Task A_running_app_is_left_alone_without_leave_to_close_it_and_an_unsupported_type_is_refused()
        {
            await Assert.ThrowsAsync<AppIsRunningException>(() => Service().Repair(App(AppType.Exe), killIfRunning: false));
            await Assert.ThrowsAsync<AppIsRunningException>(() => Service().Remove(App(AppType.Exe), killIfRunning: false));
            // Web is not a type Repair supports, so it throws even with leave to close.
            await Assert.ThrowsAsync<InvalidOperationException>(() => Service().Repair(App(AppType.Web), killIfRunning: true));

            // None of the refused calls closed the app, touched the cache or deleted a folder.
            Assert.Empty(_running.Args("Close"));
            Assert.Empty(_cache.Calls);
            Assert.True(Directory.Exists(Path.Combine(_root, "apps", "calc", "bin")));
        }
    }
}
