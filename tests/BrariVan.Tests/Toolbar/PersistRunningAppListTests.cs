/*
 * Checks PersistRunningAppListService by raising its repository's state-changed event over a fixed
 * set of fake running apps and reading what it writes to settings. Repository returns the test's
 * array from GetRunningApplications and fires the event on demand. Settings captures the first
 * ToolbarSettings written, through a TaskCompletionSource. The IToolbarContext fake decides
 * whether the toolbar counts as shutting down, and StartListening must run before Raise for the
 * event to be heard.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Tests.Foundation;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.Settings;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UserSettings;
using BrariVan.Toolbar.UI.Services;
using Xunit;
using BrowserContainerType = BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web.BrowserContainerType;

namespace BrariVan.Tests.Toolbar
{
    /// <summary>
    /// Each change of a running app's state rewrites the list of apps the toolbar restores next time, leaving out
    /// well-known apps, the self-launched Online/Offline types, desktop-shell web apps and desktop services.
    /// </summary>
    public class PersistRunningAppListTests
    {
        /// <summary>
        /// xUnit creates a fresh instance per test, so each test starts with an empty repository
        /// and an unwritten settings result.
        /// </summary>
        private readonly Repository _repository = new Repository();
        private readonly Settings _settings = new Settings();

        [Fact]
        public async Task A_change_of_state_stores_the_running_apps_that_can_be_restored()
        {
            // One app for each excluded kind plus two that must be kept.
            _repository.Apps = new[]
            {
                State("calc", ToolbarApp(AppType.Exe, desktopService: false)),
                State("agent", ToolbarApp(AppType.Exe, desktopService: true)),
                State("feed", ToolbarApp(AppType.Online, desktopService: false)),
                State("book", ToolbarApp(AppType.Offline, desktopService: false)),
                State("news", WebApp(BrowserContainerType.Default)),
                State("shell", WebApp(BrowserContainerType.DesktopShell)),
                State(WellKnownAppKeys.ToolbarAppKey, ToolbarApp(AppType.Exe, desktopService: false)),
            };
            Start(shuttingDown: false);

            _repository.Raise();

            // Waits for the first settings write, bounded by Within's 10 seconds.
            var written = await Within(_settings.Written.Task);
            // Only calc, a plain Exe, and news, a default-container web app, remain, in repository
            // order. Agent is a desktop service, feed and book are Online and Offline, shell runs
            // in the desktop shell, and the toolbar's own key is well known.
            Assert.Equal(new[] { "calc", "news" }, written.ApplicationsToRestore);
        }

        [Fact]
        public void Changes_while_the_toolbar_shuts_down_leave_the_stored_list_alone()
        {
            _repository.Apps = new[] { State("calc", ToolbarApp(AppType.Exe, desktopService: false)) };
            Start(shuttingDown: true);

            _repository.Raise();

            // Checked right after the raise: no settings write has completed by then.
            Assert.False(_settings.Written.Task.IsCompleted);
        }

        private void Start(bool shuttingDown)
        {
            var context = new ToolbarUpdaterTests.Fake<IToolbarContext>().Returns("IsShuttingDown", shuttingDown).Object;
            // The settings come through a factory returning the shared in-memory Settings;
            // StartListening subscribes to the repository's event.
            new PersistRunningAppListService(_repository, () => _settings, context).StartListening();
        }

        /// <summary>
        /// The fakes answer the named properties with the given values; a running state needs only
        /// its app key and launchable here.
        /// </summary>
        private static IApplicationRunningState State(string appKey, ILaunchable launchable) =>
            new ToolbarUpdaterTests.Fake<IApplicationRunningState>().Returns("ApplicationKey", appKey).Returns("Launchable", launchable).Object;

        /// <summary>
        /// Sets only the type and desktop-service flag, the two toolbar-app values these tests
        /// vary.
        /// </summary>
        private static ILaunchable ToolbarApp(AppType type, bool desktopService) =>
            new ToolbarUpdaterTests.Fake<IToolbarApp>().Returns("Type", type).Returns("IsDesktopService", desktopService).Object;

        private static ILaunchable WebApp(BrowserContainerType container)
        {
            // The container type is the part of the browser technology these tests vary; the first
            // constructor argument is left null.
            var details = new ToolbarUpdaterTests.Fake<IWebAppLaunchDetails>()
                .Returns("BrowserTechnology", new BrowserTechnology(null, container)).Object;
            return new ToolbarUpdaterTests.Fake<IWebApp>().Returns("Type", AppType.Web).Returns("WebAppDetails", details).Object;
        }

        private static async Task<T> Within<T>(Task<T> task)
        {
            // Fails the test if the task has not finished within 10 seconds, instead of awaiting
            // it indefinitely.
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(10))));
            return await task;
        }

        private sealed class Repository : IRunningApplicationRepository
        {
            public IApplicationRunningState[] Apps = new IApplicationRunningState[0];
            /// <summary>
            /// Fires with the first app and no event args, so Apps must hold at least one entry.
            /// </summary>
            public void Raise() => RunningApplicationStateChanged(Apps[0], null);

            /// <summary>
            /// Starts with an empty delegate, so raising never hits a null event before a
            /// subscriber attaches.
            /// </summary>
            public event Action<IApplicationRunningState, ApplicationStateChangedArgs> RunningApplicationStateChanged = delegate { };
            /// <summary>
            /// Subscriptions to these events are accepted and dropped, so they never fire.
            /// </summary>
            public event Action<IApplicationRunningState, IRunningApplication> ApplicationInstanceStarted { add { } remove { } }
            public event Action<IApplicationRunningState, IRunningApplication, ApplicationClosedEventArgs> ApplicationInstanceClosed { add { } remove { } }
            public IApplicationRunningState[] GetRunningApplications() => Apps;
            public IApplicationRunningState GetOrCreateApplicationRunningState(ILaunchable launchable) => throw new NotSupportedException();
            public bool TryGetApplicationRunningState(string appKey, out IApplicationRunningState state) => throw new NotSupportedException();
            public IApplicationRunningState[] GetNarrowSessionApplications() => throw new NotSupportedException();
            public IApplicationRunningState[] GetStartingApplications() => throw new NotSupportedException();
            public IApplicationRunningState[] GetRunningOrStartingApplications() => throw new NotSupportedException();
            public bool TryGetRunningApplication(string appKey, string appInstanceId, out IRunningApplication instance) => throw new NotSupportedException();
        }

        // The stored toolbar settings, kept in memory: the first update is the one looked at.
        private sealed class Settings : ISettingsProvider
        {
            /// <summary>
            /// TrySetResult keeps only the first write; later writes are ignored.
            /// </summary>
            public TaskCompletionSource<ToolbarSettings> Written { get; } = new TaskCompletionSource<ToolbarSettings>();

            public Task UpdateSettings<T>(Func<T, T> settings) where T : new()
            {
                // The update function runs on a fresh T, so the captured settings hold only what
                // the service wrote, with no earlier state mixed in.
                Written.TrySetResult((ToolbarSettings)(object)settings(new T()));
                return Task.CompletedTask;
            }

            public Task<T> GetSettingsAsync<T>() where T : new() => throw new NotSupportedException();
            public T GetSettings<T>() where T : new() => throw new NotSupportedException();
            public Task<T> GetUserAccountSettingsAsync<T>() where T : new() => throw new NotSupportedException();
            public bool TryLoadSettings<T>(out T value, bool isPerUserSettings = false) => throw new NotSupportedException();
            public Task SaveSettingsAsync<T>(T settings) => throw new NotSupportedException();
            public Task UpdateSettings<T>(ActionRef<T> updateAction) where T : struct => throw new NotSupportedException();
            public Task UpdateSettings<T>(Action<T> updateAction) where T : class, new() => throw new NotSupportedException();
            public Task UpdateUserAccountSettings<T>(Func<T, T> settings) where T : new() => throw new NotSupportedException();
            public Task UpdateUserAccountSettings<T>(Action<T> updateAction) where T : class, new() => throw new NotSupportedException();
            public void ClearCaches() { }
        }
    }
}
