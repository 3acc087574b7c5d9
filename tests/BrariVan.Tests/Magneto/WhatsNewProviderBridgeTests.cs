using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.UI.WhatsNew;
using Xunit;

namespace BrariVan.Tests.Magneto
{
    /// <summary>
    /// What's new in the host's windows: the bridge turns the windows' calls into requests the
    /// workspace side answers, and into feature usage events.
    /// </summary>
    public class WhatsNewProviderBridgeTests
    {
        /// <summary>
        /// Runs each task at once on the caller's thread, so the test needs no thread pool.
        /// </summary>
        internal sealed class InlineScheduler : TaskScheduler
        {
            protected override void QueueTask(Task task) => TryExecuteTask(task);

            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) => TryExecuteTask(task);

            protected override IEnumerable<Task> GetScheduledTasks() => new Task[0];
        }

        private static WhatsNewDto Item(string appKey) => new WhatsNewDto { Id = Guid.NewGuid(), AppKey = appKey, Link = "about:blank" };

        [Fact]
        public void MarkingAsReadAsksTheServingSideAndTellsOfItOnlyOnceItAnswered()
        {
            var bridge = new WhatsNewProviderBridge(new InlineScheduler());
            MarkAsReadArgs request = null;
            var marked = new TaskCompletionSource<WhatsNewDto[]>();
            bridge.MarkAsReadRequest += args => request = args;
            bridge.MarkedAsRead += items => marked.TrySetResult(items.ToArray());
            var item = Item("APP");

            Task operation = bridge.MarkAsRead(new[] { item });

            Assert.Equal(new[] { item }, request.WhatsNewToMarkList);
            Assert.False(marked.Task.IsCompleted);
            request.CompleteOperation();
            Assert.True(operation.IsCompleted);
            Assert.True(marked.Task.IsCompleted);
            Assert.Equal(new[] { item }, marked.Task.Result);
        }

        [Fact]
        public void ReadingRaisesOneEventPerItemNamingWhetherItWasNewAndHowItWasRead()
        {
            var bridge = new WhatsNewProviderBridge(TaskScheduler.Default);
            var raised = new List<FeatureUsageEventDto[]>();
            bridge.FeatureUsageRaiseRequests += events => raised.Add(events.ToArray());

            bridge.RaiseWhatsNewReadEvent(new[] { Item("NEW") }, new[] { Item("OLD") }, allRead: true);
            bridge.RaiseWhatsNewReadEvent(new[] { Item("NEW") }, new WhatsNewDto[0], allRead: false);

            Assert.Equal(new[] { "Read to End/New Read/NEW", "Read to End/Was Read/OLD" },
                raised[0].Select(e => e.Action + "/" + e.Context + "/" + e.AppKey));
            Assert.Equal(new[] { "Mark as Read/New Read/NEW" },
                raised[1].Select(e => e.Action + "/" + e.Context + "/" + e.AppKey));
        }
    }
}
