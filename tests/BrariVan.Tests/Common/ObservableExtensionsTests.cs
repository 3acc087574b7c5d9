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

    }
}
