/*
 * Checks the weak-reference observer helpers and the two latches. WeakHandlerList is raised with
 * three kinds of handler: a subscriber held by the test, a static handler, and a subscriber whose
 * only strong reference ended with a finished thread. A forced collection then shows that dead
 * targets are skipped while the others still run. Other tests cover a handler removing itself
 * during a raise, refusal of null arguments, the single-target WeakEventHandler and WeakAction
 * wrappers, and the open and closed states of Latch and CountDownLatch.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BrariVan.Common;
using BrariVan.Common.Threading;
using Xunit;

namespace BrariVan.Tests.Common
{
    public class ObserversTests
    {
        /// <summary>
        /// Appends every call to a list shared by the test, so the order of calls across handlers
        /// can be compared in one assertion.
        /// </summary>
        private sealed class Subscriber
        {
            public readonly List<string> Calls;
            public Subscriber(List<string> calls) { Calls = calls; }
            public void OnChanged(object sender, EventArgs e) => Calls.Add("changed:" + sender);
            public void OnValue(bool value) => Calls.Add("value:" + value);
        }

        private static void OnStatic(object sender, EventArgs e) => StaticCalls++;
        /// <summary>
        /// Counts calls to OnStatic. A handler with no target still runs after the collection,
        /// which this counter shows.
        /// </summary>
        private static int StaticCalls;

        // Subscribes on a thread that then ends, so no stack (Mono scans them conservatively) keeps
        // the subscriber alive.
        private static WeakReference SubscribeCollectable(WeakHandlerList list, List<string> calls)
        {
            // Set on the worker thread inside the lambda. Join makes that write visible to this
            // thread before the reference is returned.
            WeakReference reference = null;
            var thread = new Thread(() =>
            {
                var subscriber = new Subscriber(calls);
                list.AddHandler(subscriber.OnChanged);
                reference = new WeakReference(subscriber);
            });
            thread.Start();
            thread.Join();
            return reference;
        }

        [Fact]
        public void Weak_handler_list_raises_in_order_removes_by_target_and_method_and_drops_collected_subscribers()
        {
            var calls = new List<string>();
            var list = new WeakHandlerList();
            var kept = new Subscriber(calls);
            list.AddHandler(kept.OnChanged);
            list.AddHandler(OnStatic);
            var collectable = SubscribeCollectable(list, calls);

            // Forces the collection so the subscriber from SubscribeCollectable is gone before the
            // raise. StaticCalls is reset afterwards so only the raise below is counted.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            StaticCalls = 0;
            list.RaiseEvent("cmd", EventArgs.Empty);

            Assert.False(collectable.IsAlive);
            // Only the kept subscriber wrote to calls. The collected one was dropped instead of
            // being invoked.
            Assert.Equal(new[] { "changed:cmd" }, calls);
            Assert.Equal(1, StaticCalls);

            // A delegate made again from the same instance method still removes the entry.
            list.RemoveHandler(new EventHandler(kept.OnChanged));
            list.RaiseEvent("cmd", EventArgs.Empty);
            // Still one entry, because the kept subscriber was removed. The static handler ran a
            // second time, which brings its count to 2.
            Assert.Single(calls);
            Assert.Equal(2, StaticCalls);
            // Keeps kept reachable up to this point, so it cannot be collected before the removal
            // is checked.
            GC.KeepAlive(kept);
        }

        [Fact]
        public void Weak_handler_list_still_calls_the_next_handler_when_one_removes_itself_while_raised()
        {
            var calls = new List<string>();
            var list = new WeakHandlerList();
            var later = new Subscriber(calls);
            EventHandler once = null;
            // Removes itself while the list is being raised. The expected sequence shows that
            // later still runs on that same raise, and that once is gone by the second raise.
            once = (sender, e) => { calls.Add("once"); list.RemoveHandler(once); };
            list.AddHandler(once);
            list.AddHandler(later.OnChanged);

            list.RaiseEvent("cmd", EventArgs.Empty);
            list.RaiseEvent("cmd", EventArgs.Empty);

            Assert.Equal(new[] { "once", "changed:cmd", "changed:cmd" }, calls);
            GC.KeepAlive(once);
            GC.KeepAlive(later);
        }

        [Fact]
        public void Weak_handler_list_refuses_null_handlers()
        {
            // The generic form of the list also rejects null on both add and remove.
            var list = new WeakHandlerList<EventArgs>();
            Assert.Throws<ArgumentNullException>(() => list.AddHandler(null));
            Assert.Throws<ArgumentNullException>(() => list.RemoveHandler(null));
        }

        [Fact]
        public void Weak_event_handler_and_weak_action_call_the_live_target()
        {
            var calls = new List<string>();
            var subscriber = new Subscriber(calls);
            EventHandler<EventArgs> source = null;
            // Handler is an ordinary delegate that forwards to the weakly held target, so it can
            // be combined into a plain event field such as source.
            source += new WeakEventHandler<EventArgs>(subscriber.OnChanged).Handler;
            var action = new WeakAction<bool>(subscriber.OnValue);

            source("inner", EventArgs.Empty);
            action.Handler(true);

            Assert.Equal(new[] { "changed:inner", "value:True" }, calls);
            GC.KeepAlive(subscriber);
        }

        [Fact]
        public void Latch_lets_only_the_first_caller_enter()
        {
            var latch = new Latch();
            Assert.True(latch.IsOpen);
            Assert.True(latch.TryEnter());
            // A second TryEnter fails because the first entry closed the latch for good.
            Assert.False(latch.TryEnter());
            Assert.True(latch.IsClosed);
            Assert.False(latch.IsOpen);
        }

        [Fact]
        public void Count_down_latch_opens_again_when_every_entry_is_disposed_once()
        {
            var latch = new CountDownLatch();
            var first = latch.Enter();
            var second = latch.Enter();

            first.Dispose();
            // Disposing the same entry twice counts down only once, so Count stays at 1 while
            // second is still held.
            first.Dispose();
            Assert.True(latch.IsClosed);
            Assert.Equal(1, latch.Count);

            second.Dispose();
            Assert.True(latch.IsOpen);
            Assert.Equal(0, latch.Count);
        }
    }
}
