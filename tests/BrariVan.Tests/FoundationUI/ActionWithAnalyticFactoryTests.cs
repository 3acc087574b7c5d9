/*
 * Checks that the analytics factory wraps both a plain action and an async func. Each run executes
 * the wrapped code and reports exactly one event through the fake autopush client, whose recorded
 * member names show which side was called. The event provider is called once per run, and never
 * while wrapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.Foundation.UI.Services.Analytic;
using BrariVan.Tests.Foundation;
using Xunit;

namespace BrariVan.Tests.FoundationUI
{
    // Wrapped actions report their event each time they run: a public event through the public side
    // of the autopush client (usable before sign-in), a private one through the signed-in side.
    public class ActionWithAnalyticFactoryTests
    {
        [Theory]
        [InlineData(AnalyticType.Public, "EnqueuePublicEventPublish")]
        [InlineData(AnalyticType.Private, "EnqueueEventPublish")]
        public async Task Each_run_of_a_wrapped_action_reports_its_event_on_the_side_its_type_names(AnalyticType type, string side)
        {
            // The fake records the name of each client member that is called, in order, in Calls;
            // the assertions compare these with the two enqueue method names.
            var client = new ToolbarUpdaterTests.Fake<IComprehensiveAutopushAnalyticServiceClient>();
            var factory = new ActionWithAnalyticFactory(client.Object);
            var runs = new List<string>();
            var created = 0;
            // Counting provider calls tells a per-run event apart from one event built once and
            // reused.
            Func<IAutopushEventDto> eventProvider = () => { created++; return FeatureUsageEvent.Create(FeatureCategories.Layouts, "Open", "Layout"); };

            var action = factory.WrapActionWithAnalyticReport(() => runs.Add("action"), eventProvider, type);
            var func = factory.WrapFuncWithAnalyticReport(() => { runs.Add("func"); return Task.FromResult(0); }, eventProvider, type);
            // No run has happened yet, so wrapping alone must not have built an event.
            Assert.Equal(0, created);

            action();
            action();
            await func();

            Assert.Equal(new[] { "action", "action", "func" }, runs);
            // Three runs give three reports, all on the side chosen by the analytic type.
            Assert.Equal(new[] { side, side, side }, client.Calls);
            Assert.Equal(3, created);
        }
    }
}
