/*
 * Tests that the interop event reporter groups finished and started invocations by source, target,
 * service, method and result, and sends one analytics event per group after a flush. A fake
 * analytics client collects the sent events. A fake instance repository turns each app id and
 * instance number into a readable app key. The test has to call Initialize before it reports any
 * events, and it must call FlushEvents before it checks anything. Sending happens asynchronously,
 * so the test polls for the expected count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Tests.Foundation;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.Plexus;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Generated.Interop;
using Xunit;

namespace BrariVan.Tests.Plexus
{
    /// <summary>
    /// The broker's invocation events, aggregated per source app, target app, service, method and result
    /// and sent as one analytics event per group when the buffer is flushed.
    /// </summary>
    public class InteropEventReporterTests
    {
        /// <summary>
        /// Every instance id shares Hi = 1, and Lo carries the instance number that the fake
        /// repository appends to the app key.
        /// </summary>
        private static AppConnectionDescriptor App(string appId, TransportType transport, ulong instance)
            => new AppConnectionDescriptor { AppId = appId, TransportType = transport, AppInstanceId = new UniqueId { Hi = 1, Lo = instance } };

        /// <summary>
        /// The source instance varies while the target is always the toolbar over a pipe at
        /// instance 7, so calls differ only by source instance and method.
        /// </summary>
        private static InvocationDescriptor Call(ulong sourceInstance, string method) => new InvocationDescriptor
        {
            Source = App("brarivan.WebApp", TransportType.Ws, sourceInstance),
            Target = App("brarivan.Toolbar", TransportType.Pipe, 7),
            ServiceId = "brarivan.AppLaunchService",
            MethodId = method,
        };

        private static InvocationEvent Finished(ulong sourceInstance, string method, InvocationResult result, long durationMs)
            => new InvocationEvent { InvocationFinished = new InvocationFinishedEvent { InvocationDescriptor = Call(sourceInstance, method), Result = result, DurationMs = durationMs } };

        [Fact]
        public async Task CallsOfOneMethodFromAnyInstanceAreSentAsOneEventWithTheirCountAndRoundedAverageDuration()
        {
            // The lock guards the list because the enqueue callback may run on a thread other than
            // the test's.
            var sent = new List<IAutopushEventDto>();
            var autopush = new ToolbarUpdaterTests.Fake<IAutopushAnalyticServiceClient>()
                .On("EnqueueEventPublish", args => { lock (sent) sent.Add((IAutopushEventDto)args[0]); return null; });
            // The fake key joins the second argument and the id's Lo, giving keys such as
            // "brarivan.WebApp#1" and "brarivan.Toolbar#7".
            var instances = new ToolbarUpdaterTests.Fake<IInteropAppInstancesRepository>()
                .On("GetAppKeyForPlexusInteropId", args => args[1] + "#" + ((global::Plexus.UniqueId)args[0]).Lo);
            var reporter = new InteropEventReporter(new ToolbarContext(), autopush.Object, instances.Object);
            await reporter.Initialize();

            // Three successes come from instances 1 and 2, yet they form a single group, so the
            // source instance does not split groups.
            reporter.OnInvocationEvent(Finished(1, "LaunchApp", InvocationResult.Succeeded, 10));
            reporter.OnInvocationEvent(Finished(2, "LaunchApp", InvocationResult.Succeeded, 20));
            reporter.OnInvocationEvent(Finished(1, "LaunchApp", InvocationResult.Succeeded, 31));
            // The same method with a Failed result forms its own group with a count of 1.
            reporter.OnInvocationEvent(Finished(1, "LaunchApp", InvocationResult.Failed, 5));
            // A started event has no result or duration, so it is sent under res "Started" with an
            // average of 0.
            reporter.OnInvocationEvent(new InvocationEvent { InvocationStarted = new InvocationStartedEvent { InvocationDescriptor = Call(1, "GetAvailableApps") } });
            await reporter.FlushEvents();
            // The loop waits at most 50 × 20 ms, about one second, for the three asynchronous
            // sends, and stops early once they arrive.
            for (var i = 0; i < 50 && sent.Count < 3; i++)
                await Task.Delay(20);

            Assert.Equal(3, sent.Count);
            var succeeded = sent.Single(e => (string)e.Data["res"] == "Succeeded");
            Assert.Equal(3, succeeded.Data["count"]);
            // The average (10 + 20 + 31) / 3 is 20.33, which is rounded to 20.
            Assert.Equal(20, succeeded.Data["avg_duration"]);
            Assert.Equal("LaunchApp", succeeded.Data["action"]);
            Assert.Equal("ws", succeeded.Data["int_src_transport"]);
            Assert.Equal("pipe", succeeded.Data["int_trg_transport"]);
            Assert.Equal("brarivan.WebApp#1", succeeded.Data["int_src_app_key"]);
            Assert.Equal("brarivan.Toolbar#7", succeeded.Data["int_trg_app_key"]);
            var failed = sent.Single(e => (string)e.Data["res"] == "Failed");
            Assert.Equal(1, failed.Data["count"]);
            Assert.Equal(5, failed.Data["avg_duration"]);
            var started = sent.Single(e => (string)e.Data["res"] == "Started");
            Assert.Equal("GetAvailableApps", started.Data["action"]);
            Assert.Equal(0, started.Data["avg_duration"]);
        }
    }
}
