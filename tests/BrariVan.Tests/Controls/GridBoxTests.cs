/*
 * Checks the grid box's internal collections, reached by reflection with non-public binding.
 * Create loads a type by name from the controls assembly, closes it over an item type and builds
 * it with any matching constructor. Call invokes a method by name and unwraps
 * TargetInvocationException, so assertions see the real exception. The tests cover inserting into
 * a filtered view, removing from a sorted map after its comparer flips, unhooking item change
 * events on dispose, and writing a layout made of several top-level structs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using BrariVan.Controls.GridBox;
using BrariVan.Controls.Serialization;
using BrariVan.Controls.Serialization.Protocols;
using Xunit;

namespace BrariVan.Tests.Controls
{
    /// <summary>
    /// The grid box's lists behind the view: filtering, sorting and the layout writer.
    /// </summary>
    public class GridBoxTests
    {
        private static object Create(string name, Type item, params object[] args)
        {
            var type = typeof(IFilterMatcher<>).Assembly.GetType(name, true);
            // A null item type means the named type is not generic. Otherwise the open generic is
            // closed over item.
            return Activator.CreateInstance(item == null ? type : type.MakeGenericType(item),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
        }

        private static object Call(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
            }
            catch (TargetInvocationException ex)
            {
                // Rethrows the inner exception so Assert.Throws and the result checks see its own
                // type.
                throw ex.InnerException;
            }
        }

        /// <summary>
        /// Hides the value 3, so a source of 1, 2, 3 shows only 1 and 2 in the view.
        /// </summary>
        private sealed class Hides : IFilterMatcher<int>
        {
            public bool Match(int data) => data != 3;
        }

        [Fact]
        public void InsertInTheViewAfterItsLastItemAppendsPastTrailingHiddenItems()
        {
            var list = Create("BrariVan.Controls.GridBox.FilteredList`1", typeof(int));
            Call(list, "SetFilter", new Hides());
            Call(list, "ResetSource", new[] { 1, 2, 3 });

            // The third slot receives a by-reference flag from InsertDestination. Inserting 4
            // after view item 2 returns source index 3, which lies past the hidden 3. The flag
            // comes back false.
            var args = new object[] { 2, 4, null };
            Assert.Equal(3, Call(list, "InsertDestination", args));
            Assert.Equal(false, args[2]);
            Assert.Equal(new[] { 1, 2, 4 }, ((IEnumerable<int>)list).ToArray());
        }

        private sealed class Flippable : IComparer<int>
        {
            /// <summary>
            /// Changing Sign after the map is built reverses the ordering, so Rebuild has to sort
            /// again in the new direction.
            /// </summary>
            public int Sign = 1;
            public int Compare(int x, int y) => Sign * x.CompareTo(y);
        }

        [Fact]
        public void SortedMapRemovesTheItemAtAPositionAfterARebuild()
        {
            var comparer = new Flippable();
            var map = Create("BrariVan.Controls.GridBox.SortedMap`1", typeof(int), new[] { 1, 2, 3 }, comparer);
            comparer.Sign = -1;
            Call(map, "Rebuild");

            // Position 2 is the source slot holding 3. After the descending rebuild that item sits
            // at sorted index 0, which is returned, leaving 2 then 1.
            Assert.Equal(0, Call(map, "RemoveAtPosition", 2));
            Assert.Equal(new[] { 2, 1 }, ((IEnumerable<int>)map).ToArray());
        }

        public class Item : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// True while any handler is attached, which lets the test see the adapter subscribe
            /// and unsubscribe.
            /// </summary>
            public bool IsObserved => PropertyChanged != null;
        }

        [Fact]
        public void ListAdapterStopsObservingItsItemsWhenDisposed()
        {
            var item = new Item();
            // Building the adapter subscribes it to PropertyChanged on each item of the wrapped
            // list, as the next assertion checks.
            var adapter = (IDisposable)Create("BrariVan.Controls.GridBox.ListAbstractListAdapter`1", typeof(Item), new List<Item> { item }, null);
            Assert.True(item.IsObserved);

            adapter.Dispose();

            Assert.False(item.IsObserved);
        }

        private sealed class TwoStructs : ISerializableLayout
        {
            public void Write(IProtocolWriter writer)
            {
                // Disposing the returned scope closes the struct. The empty second struct still
                // becomes a self-closing element.
                using (writer.WriteBeginStruct("a"))
                {
                    writer.WriteStringField("x", "1");
                }
                using (writer.WriteBeginStruct("b"))
                {
                }
            }

            public void Read(IProtocolReader reader)
            {
            }
        }

        [Fact]
        public void LayoutWriterWritesSeveralTopLevelStructs()
        {
            // WriteToString is static, so Invoke receives a null target.
            var method = typeof(IProtocolWriter).Assembly.GetType("BrariVan.Controls.Serialization.Protocols.XmlProtocolWriter", true).GetMethod("WriteToString");

            // Fields become attributes, and the two structs are written side by side with no
            // enclosing root element.
            Assert.Equal("<a x=\"1\" /><b />", method.Invoke(null, new object[] { new TwoStructs() }));
        }
    }
}
