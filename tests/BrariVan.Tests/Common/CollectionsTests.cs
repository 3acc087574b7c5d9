/*
 * Exercises the range collections from the scaffolding library. RangeObservableCollection is
 * checked for the exact sequence of change and property notifications its block operations raise.
 * It is also checked for the list state a handler sees during a removal, and for argument checks
 * that raise no events. RangeList is driven only through its IRangeList interface.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using BrariVan.Scaffolding.Collections;
using Xunit;

namespace BrariVan.Tests.Common
{
    public class CollectionsTests
    {
        /// <summary>
        /// Turns each collection event into "Action:item@index" and each property change into its
        /// name, so the order of both kinds can be compared in one list. Only the first item of
        /// each event is read, which is enough because every event is expected to carry a single
        /// item.
        /// </summary>
        private static List<string> Record(RangeObservableCollection<string> list)
        {
            var events = new List<string>();
            list.CollectionChanged += (s, e) =>
                events.Add(e.Action + ":" + (e.Action == NotifyCollectionChangedAction.Add ? e.NewItems[0] : e.OldItems[0]) + "@" +
                           (e.Action == NotifyCollectionChangedAction.Add ? e.NewStartingIndex : e.OldStartingIndex));
            ((INotifyPropertyChanged) list).PropertyChanged += (s, e) => events.Add(e.PropertyName);
            return events;
        }

        [Fact]
        public void Range_observable_collection_adds_inserts_and_removes_blocks_with_one_event_per_item()
        {
            var list = new RangeObservableCollection<string>();
            var events = Record(list);

            list.AddRange(new[] { "a", "b" });
            list.InsertRange(1, new[] { "x", "y" });
            list.RemoveRange(1, 2);

            Assert.Equal(new[] { "a", "b" }, list.ToArray());
            // Trace: AddRange of a,b gives indexes 0 and 1, and inserting x,y at 1 gives a,x,y,b.
            // RemoveRange(1,2) then removes y at 2 before x at 1, highest index first. Each block
            // ends with one Count change and one Item[] change.
            Assert.Equal(new[]
            {
                "Add:a@0", "Add:b@1", "Count", "Item[]",
                "Add:x@1", "Add:y@2", "Count", "Item[]",
                "Remove:y@2", "Remove:x@1", "Count", "Item[]"
            }, events);

            // A collection of strings is assigned to a read-only view of object, so the interface
            // must be covariant.
            IReadonlyObservableCollection<object> view = list;
            Assert.Equal(2, view.Count);
        }

        [Fact]
        public void Range_observable_collection_has_taken_out_each_item_when_its_remove_event_is_raised()
        {
            var list = new RangeObservableCollection<string>();
            list.AddRange(new[] { "a", "b", "c", "d" });
            var seen = new List<string>();
            list.CollectionChanged += (s, e) => seen.Add(e.OldItems[0] + ":" + string.Concat(list));

            list.RemoveRange(1, 2);

            // Removing b,c from abcd, the handler first sees "c" with abd left, then "b" with ad
            // left, so each item is already gone when its event fires.
            Assert.Equal(new[] { "c:abd", "b:ad" }, seen);
        }

        [Fact]
        public void Range_observable_collection_rejects_ranges_outside_the_list_and_raises_nothing_for_zero_count()
        {
            var list = new RangeObservableCollection<int>();
            list.AddRange(new[] { 1, 2, 3 });
            var raised = 0;
            list.CollectionChanged += (s, e) => raised++;

            // Index 3 equals Count for a three-item list and is still rejected as an insert
            // position; RemoveRange(2,2) would reach past the last index.
            Assert.Throws<InvalidOperationException>(() => list.InsertRange(3, new[] { 4 }));
            Assert.Throws<InvalidOperationException>(() => list.RemoveRange(2, 2));
            Assert.Throws<ArgumentNullException>(() => list.AddRange(null));
            // A zero count is accepted, and it raises nothing and changes nothing.
            list.RemoveRange(0, 0);

            Assert.Equal(0, raised);
            Assert.Equal(new[] { 1, 2, 3 }, list.ToArray());
        }

        [Fact]
        public void Range_list_serves_range_calls_through_its_interface()
        {
            IRangeList<int> list = new RangeList<int>(new[] { 1, 5 });

            list.InsertRange(1, new[] { 2, 3, 4 });
            list.AddRange(new[] { 6 });
            list.RemoveRange(0, 2);

            // Trace: 1,5 becomes 1,2,3,4,5 after the insert at 1, then 6 is added, then removing
            // the first two leaves 3,4,5,6.
            Assert.Equal(new[] { 3, 4, 5, 6 }, list.ToArray());
        }
    }
}
