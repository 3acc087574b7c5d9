using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using System.Threading;
using BrariVan.Common;
using Xunit;

namespace BrariVan.Tests.Common
{
    /// <summary>
    /// The library's own Rx operators (ObservableExtensions).
    /// </summary>
    public class ObservableExtensionsTests
    {
        [Fact]
        public void ChunkByTime_AndSyncObserveOn_GiveEachSubscriberItsOwnItems()
        {
            var source = new Subject<int>();
            var scheduler = new HistoricalScheduler();
            var chunked = source.ChunkByTime(TimeSpan.FromMilliseconds(100), scheduler);
            var synced = source.SyncObserveOn(Scheduler.Immediate);
            var firstChunks = new List<IList<int>>();
            var secondChunks = new List<IList<int>>();
            var first = new List<int>();
            var second = new List<int>();

            using (chunked.Subscribe(firstChunks.Add))
            using (chunked.Subscribe(secondChunks.Add))
            using (synced.Subscribe(first.Add))
            using (synced.Subscribe(second.Add))
            {
                source.OnNext(1);
                source.OnNext(2);
                scheduler.AdvanceBy(TimeSpan.FromMilliseconds(200));
            }

            Assert.Equal(new[] { 1, 2 }, Assert.Single(firstChunks));
            Assert.Equal(new[] { 1, 2 }, Assert.Single(secondChunks));
            Assert.Equal(new[] { 1, 2 }, first);
            Assert.Equal(new[] { 1, 2 }, second);
        }

        [Fact]
        public void ThrottledObserveOn_CallsTheObserverOneItemAtATime()
        {
            var source = new Subject<int>();
            var received = new List<int>();
            var active = 0;
            var overlapped = false;
            var firstStarted = new ManualResetEventSlim();
            var secondStarted = new ManualResetEventSlim();

            using (source.ThrottledObserveOn(TaskPoolScheduler.Default).Subscribe(i =>
            {
                overlapped |= Interlocked.Increment(ref active) > 1;
                if (i == 1)
                {
                    firstStarted.Set();
                    // Gives a second drain loop the time to start the next item meanwhile.
                    secondStarted.Wait(TimeSpan.FromMilliseconds(500));
                }
                else
                {
                    secondStarted.Set();
                }
                lock (received)
                {
                    received.Add(i);
                }
                Interlocked.Decrement(ref active);
            }))
            {
                source.OnNext(1);
                Assert.True(firstStarted.Wait(TimeSpan.FromSeconds(10)));
                source.OnNext(2);
                Assert.True(SpinWait.SpinUntil(() => { lock (received) { return received.Count == 2; } }, TimeSpan.FromSeconds(10)));
            }

            Assert.False(overlapped);
            Assert.Equal(new[] { 1, 2 }, received);
        }

        [Fact]
        public void ObserveElements_StopsWatchingAnItemAddedTwice_OnceItIsRemoved()
        {
            var element = new Element();
            var collection = new ObservableCollection<Element>();
            var changes = new List<NotifyCollectionChangedAction>();

            using (collection.ObserveElements(e => e.Changes).Subscribe(c => changes.Add(c.Action)))
            {
                collection.Add(element);
                collection.Add(element);
                collection.Remove(element);
                collection.Remove(element);
                changes.Clear();
                element.Changes.OnNext(element);
            }

            Assert.Empty(changes);
        }

        [Fact]
        public void SynchronizedCollectionOneWay_StopsFollowingTheSourceAndCleansUp_OnceDisposed()
        {
            var source = new ObservableCollection<int> { 1 };
            var cleaned = new List<string>();
            var target = source.GetSynchronizedCollectionOneWay(i => i.ToString(), cleaned.Add);

            target.Dispose();
            source.Add(2);

            Assert.Equal(new[] { "1" }, target);
            Assert.Equal(new[] { "1" }, cleaned);
        }

        private sealed class Element
        {
            public Subject<Element> Changes { get; } = new Subject<Element>();
        }
    }
}
