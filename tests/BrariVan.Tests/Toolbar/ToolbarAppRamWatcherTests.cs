/*
 * Registers a fake process with ToolbarAppRamWatcher and checks that its exit publishes one launch
 * report through the analytics client. Launch events never fire, so the report can only come from
 * RegisterProcess. The fake process reports the test's own process Id, which gives the sampler a
 * live process. Its WaitForExit task stays pending until the test completes it. The published
 * event is captured in a TaskCompletionSource so the test can await it with a timeout.
 */
using System;
using System.Diagnostics;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BrariVan.Tests.Foundation;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchEvents;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchEvents.EventMessages;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Xunit;

namespace BrariVan.Tests.Toolbar
{
    /// <summary>An app registered with the RAM watcher gets its launch report of RAM percentiles when it exits.</summary>
    public class ToolbarAppRamWatcherTests
    {
        [Fact]
        public async Task An_app_that_exits_during_its_launch_period_is_reported_with_what_was_sampled()
        {
            var settings = new ToolbarUpdaterTests.Fake<IRamWatcherSettingProvider>()
                .Returns("ReadDefaultBasedAppsSetting", Task.FromResult(
                    new RamWatchingSettings(TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(30), 30)));
            var launchEvents = new ToolbarUpdaterTests.Fake<IAppLaunchEventProvider>()
                .Returns("LaunchedEvents", Observable.Never<LaunchedEventMessage>())
                .Returns("AppClosedEvents", Observable.Never<AppClosedEventMessage>());
            // TrySetResult is used rather than SetResult because a second publish would otherwise
            // throw inside the watcher's call.
            var published = new TaskCompletionSource<BaseAutopushEvent>();
            var analytics = new ToolbarUpdaterTests.Fake<IAutopushAnalyticServiceClient>()
                .On("EnqueueEventPublish", args =>
                {
                    published.TrySetResult((BaseAutopushEvent)args[0]);
                    return null;
                });
            var exited = new TaskCompletionSource<int>();
            var process = new ToolbarUpdaterTests.Fake<IProcess>()
                .Returns("Id", Process.GetCurrentProcess().Id)
                .Returns("WaitForExit", exited.Task);

            using (var watcher = new ToolbarAppRamWatcher(launchEvents.Object, analytics.Object, settings.Object, new ToolbarContext()))
            {
                await watcher.Initialize();
                watcher.RegisterProcess(process.Object, "calc", "calc-1");
                // The first sample is taken at once; give the timer's thread a moment.
                await Task.Delay(TimeSpan.FromSeconds(1));
                // Nothing may be published while the process is still running; the report waits
                // for the exit.
                Assert.False(published.Task.IsCompleted);

                exited.SetResult(0);

                // WhenAny against a 10-second delay turns a missing report into a failed assertion
                // instead of a hung test.
                Assert.Same(published.Task, await Task.WhenAny(published.Task, Task.Delay(TimeSpan.FromSeconds(10))));
                var report = published.Task.Result;
                Assert.Equal("Launch", report.Data["rep_type"]);
                Assert.Equal("calc", report.Data["rep_app_key"]);
                Assert.Equal("calc-1", report.Data["app_ins_id"]);
                // The median sample can never exceed the maximum, whatever RAM the process used.
                // The casts also require both values to be boxed ints.
                Assert.True((int)report.Data["p_fiftieth"] <= (int)report.Data["p_hundredth"]);
            }
        }
    }
}
