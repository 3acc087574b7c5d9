/*
 * Checks that the background dispatchers outlive a failing action and that disposing them drops
 * queued work. The blocking dispatch runs on a pool task with a timeout, so a hang fails the test
 * instead of stalling the run.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.ThreadDispatchers;
using Xunit;

namespace BrariVan.Tests.Common
{
    /// <summary>
    /// The background dispatchers that run the library's work off the calling thread.
    /// </summary>
    public class ThreadDispatcherTests
    {
        [Fact]
        public void SynchroniousDispatch_ReturnsWhenTheActionThrowsOnAnotherThread()
        {
            var dispatcher = new BackgroundThreadDispatcher(TaskScheduler.Default);

            var call = Task.Run(() => dispatcher.SynchroniousDispatch(() => throw new InvalidOperationException("fails"), "failing action"));

            Assert.True(call.Wait(TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public void Dispose_CancelsTheQueuedActions_WithoutThrowing()
        {
            var background = new BackgroundThreadDispatcher(OneAtATime());
            AssertDisposeCancelsTheQueuedAction(background, background.Dispose);
            var continuous = new ContinuousTaskDispatcher(OneAtATime());
            AssertDisposeCancelsTheQueuedAction(continuous, continuous.Dispose);
        }

        /// <summary>
        /// A scheduler pair limited to one concurrent task makes the second dispatched action wait
        /// behind the first, so it is still queued when dispose is called.
        /// </summary>
        private static TaskScheduler OneAtATime() => new ConcurrentExclusiveSchedulerPair(TaskScheduler.Default, 1).ConcurrentScheduler;

        private static void AssertDisposeCancelsTheQueuedAction(IDispatcherFacade dispatcher, Action dispose)
        {
            var started = new ManualResetEventSlim();
            var queuedRan = false;
            // Signals that it has started, then sleeps while holding the only slot, so the test
            // can dispose during that time.
            dispatcher.Dispatch(() => { started.Set(); Thread.Sleep(200); }, "running action");
            dispatcher.Dispatch(() => queuedRan = true, "queued action");
            Assert.True(started.Wait(TimeSpan.FromSeconds(10)));

            dispose();

            // Read as soon as dispose returns. The queued action must not have run by then.
            Assert.False(queuedRan);
        }
    }
}
