/*
 * Tests two parts of the toolbar's own program handling. ToolbarCrashReporter turns a failed start
 * raised by the toolbar context into a component crash report. PandoraLauncher launches one cached
 * app and lets later callers wait on that launch. Both tests reach into the recording fakes: the
 * crash handler is taken from the recorded event subscription, and the launch service answers with
 * a completed task whose inner task yields the launch error.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Tests.Foundation;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.UI.Services;
using BrariVan.Toolbar.UI.Services.ToolbarStartupService;
using Xunit;

namespace BrariVan.Tests.Toolbar
{
    // The toolbar's own failed start reported as a component crash, and the
    // Pandora launch the main window and ribbon steps wait on.
    public class ToolbarProgramsTests
    {
        /// <summary>
        /// AppKey is the display name in upper case; for example, Mail gives MAIL.
        /// </summary>
        private static IToolbarApp App(string displayName, string keywords = null, bool toolbarComponent = false)
        {
            var app = new ToolbarUpdaterTests.Fake<IToolbarApp>();
            app.Returns("DisplayName", displayName).Returns("Keywords", keywords).Returns("IsToolbarComponent", toolbarComponent)
                .Returns("AppKey", displayName.ToUpperInvariant());
            return app.Object;
        }

        [Fact]
        public void A_failed_start_is_reported_as_a_toolbar_crash_with_its_logs_unless_the_disk_is_full()
        {
            var context = new ToolbarUpdaterTests.Fake<IToolbarContext>();
            var version = new ToolbarUpdaterTests.Fake<IToolbarVersionProvider>().Returns("Version", "1.2.3");
            var reporter = new ToolbarCrashReporter(context.Object, version.Object);
            ComponentCrashInfo reported = null;
            reporter.InternalComponentCrashed += info => reported = info;

            // The reporter subscribes in its constructor. The handler it passed to the event's add
            // accessor is invoked here as if the context raised the event.
            var raise = (Action<FailedToStartEventArgs>)context.Args("add_ToolbarFailedToStart").Single()[0];
            raise(new FailedToStartEventArgs(new InvalidOperationException("boom")));

            Assert.Equal("TBNG", reported.AppKey);
            Assert.Equal("1.2.3", reported.Version);
            Assert.Equal("InvalidOperationException", reported.Reason);
            Assert.Single(reported.LogRequests);

            // unchecked is needed because the literal exceeds int.MaxValue, so the cast keeps the
            // bits as a negative HResult. CreateCrashInfo is called directly to show that this
            // IOException gets no log requests.
            var diskFull = new IOException("disk full", unchecked((int)0x80070070));
            Assert.Empty(ToolbarCrashReporter.CreateCrashInfo(diskFull, "x.exe", "1").LogRequests);

            reporter.Dispose();
            // Dispose must remove the subscription exactly once.
            Assert.Single(context.Args("remove_ToolbarFailedToStart"));
        }

        [Fact]
        public async Task Waiting_for_Pandora_needs_a_launch_first_and_surfaces_the_launch_error()
        {
            var pandora = App("Pandora");
            var appsCache = new ToolbarUpdaterTests.Fake<IAppsCache>().On("GetApp", args => (string)args[0] == "Pandora" ? pandora : null);
            var launchError = new Exception("no package");
            // The outer task stands for starting the launch and the inner one for its outcome,
            // here a completed task holding the launch error.
            var launchService = new ToolbarUpdaterTests.Fake<ILaunchService>()
                .Returns("StartAppLaunchWithErrorHandling", Task.FromResult(Task.FromResult(launchError)));
            var launcher = new PandoraLauncher(appsCache.Object, launchService.Object);

            // Before any launch there is nothing to wait on, so the wait throws.
            await Assert.ThrowsAsync<InvalidOperationException>(() => launcher.WaitTillPandoraInitialized());

            await launcher.LaunchPandora();
            Assert.Same(pandora, launchService.Args("StartAppLaunchWithErrorHandling").Single()[0]);
            var error = await Assert.ThrowsAsync<InvalidOperationException>(() => launcher.WaitTillPandoraInitialized());
            // After the launch, the wait surfaces the launch error as the inner exception rather
            // than returning.
            Assert.Same(launchError, error.InnerException);
        }
    }
}
