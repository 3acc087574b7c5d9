/*
 * Checks that VersionedActionQueueDispatcher keeps running queued actions after one of them
 * throws: action 1 throws, and action 2 must still set the event.
 */
using System;
using System.Threading;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces;
using Xunit;

namespace BrariVan.Tests.Magneto
{
    /// <summary>Layout actions run one at a time in version order.</summary>
    public class VersionedActionQueueDispatcherTests
    {
        [Fact]
        public void An_action_that_throws_does_not_stop_the_later_ones()
        {
            var dispatcher = new VersionedActionQueueDispatcher();
            var secondRan = new ManualResetEventSlim();

            dispatcher.EnqueueAction(1, () => throw new InvalidOperationException("layout gone"));
            dispatcher.EnqueueAction(2, secondRan.Set);

            // The actions run off the test thread, so the test waits up to ten seconds; false here
            // means action 2 never ran.
            Assert.True(secondRan.Wait(TimeSpan.FromSeconds(10)));
        }
    }
}
