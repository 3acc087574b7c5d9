using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using BrariVan.Common;

namespace BrariVan.Controls.GridBox
{
    /// <summary>
    /// Class for holding a sorted list of items sorted according a comparer. When an item is inserted it keeps
    /// its index according to the last performed sort.
    /// </summary>
    internal class SortedMap<T> : IEnumerable<T>
    {
        /// <summary>
        /// Orders MapItems by position-aware comparison, so items with equal keys keep their
        /// original-list order.
        /// </summary>
        private readonly MapItemComparer _comparer;
        /// <summary>
        /// Indexed by original position; each item's Position must equal its index here.
        /// </summary>
        private List<MapItem> _positions = new List<MapItem>();
        /// <summary>
        /// Sorted order; each item's SortedPosition must equal its index here.
        /// </summary>
        private List<MapItem> _tree;

        public SortedMap(IComparer<T> comparer) : this(Enumerable.Empty<T>(), comparer)
        {
        }

        public SortedMap(IEnumerable<T> items, IComparer<T> comparer)
        {
            Guard.ArgumentIsNotNull(items, nameof(items));
            Guard.ArgumentIsNotNull(comparer, nameof(comparer));

            _comparer = new MapItemComparer(comparer);
            _positions = new List<MapItem>(items.Select((item, i) => new MapItem(item, i)));

            _tree = new List<MapItem>(_positions.Count);
            _tree.AddRange(_positions); // _tree is initially sorted with user defined sorting item

            // Caches first sort key per position during this batch sort; disposing clears the
            // thread-static context so later comparisons fall back to the plain comparer.
            using (SortContext.OpenCurrent(_positions, comparer))
            {
                _tree.Sort(_comparer); // sort with our own comparer which sorts columns in table
            }

            // Stamps every item with its index in the freshly sorted list.
            UpdateSortedPositions(0);
        }

        public int Count => _tree.Count;

        IEnumerator IEnumerable.GetEnumerator() => _tree.Select(i => i.Value).GetEnumerator();

        public IEnumerator<T> GetEnumerator() => _tree.Select(i => i.Value).GetEnumerator();

        /// <summary>
        /// Inserts an item with specified position. The item is inserted into sorted list
        /// at correct index according to item position and last applied sorting.
        /// </summary>
        /// <param name="value">Added item</param>
        /// <param name="position">Position of added item</param>
        /// <returns>Sorted index of newly inserted item</returns>
        public int Add(T value, int position)
        {
            var item = new MapItem(value, position);
            Add(item);
            return GetIndex(item);
        }

        /// <summary>
        /// Removes the item from specific position.
        /// </summary>
        /// <returns>Sorted index of removed item</returns>
        public int RemoveAtPosition(int position)
        {
            // Original positions must be shifted down only after the tree removal, because the
            // tree lookup uses the old position.
            var sortedPosition = _positions[position].SortedPosition;
            _tree.RemoveAt(sortedPosition);
            UpdateSortedPositions(sortedPosition);

            // Items after the removed one move up by one; e.g. removing position 2 of 5 renumbers
            // positions 3 and 4 to 2 and 3.
            for (var i = position; i < _positions.Count; i++) _positions[i].Position = i - 1;
            _positions.RemoveAt(position);

            return sortedPosition;
        }

        /// <summary>
        /// Removes by sorted index and returns the original position, the reverse of
        /// RemoveAtPosition.
        /// </summary>
        public int RemoveAtIndex(int treeIndex)
        {
            var position = _tree[treeIndex].Position;
            _tree.RemoveAt(treeIndex);
            UpdateSortedPositions(treeIndex);

            for (var i = position; i < _positions.Count; i++) _positions[i].Position = i - 1;
            _positions.RemoveAt(position);

            return position;
        }

        /// <summary>
        /// Replaces the value at the specified oldPosition and sorts the item
        /// if sorting is currently applied.
        /// </summary>
        /// <param name="position">Position of old item to replace</param>
        /// <param name="newValue">New value</param>
        /// <param name="oldIndex">Old sorted index</param>
        /// <param name="newIndex">New sorted index</param>
        public void ReplaceAtPosition(int position, T newValue, out int oldIndex, out int newIndex)
        {
            var item = _positions[position];
            oldIndex = item.SortedPosition;
            newIndex = oldIndex;
            item.Value = newValue;

            // Re-sorts only when the new value breaks order against its neighbours; otherwise both
            // indices stay equal.
            if (PositionChanged(oldIndex, _tree, item))
            {
                _tree.RemoveAt(oldIndex);
                UpdateSortedPositions(oldIndex);

                // The item was just removed from the tree, so an exact match means the tree is
                // inconsistent; a miss gives the insertion point as the bitwise complement.
                newIndex = _tree.BinarySearch(item, new InsertFirstComparerDecorator(_comparer, item));
                if (newIndex >= 0) throw new InvalidOperationException("Invalid state");
                newIndex = ~newIndex;
                _tree.Insert(newIndex, item);
                UpdateSortedPositions(newIndex);
            }
        }

        public void Clear()
        {
            // SortedPosition and Position values on the old items are not reset; the lists are
            // simply replaced.
            _tree = new List<MapItem>();
            _positions = new List<MapItem>();
        }

        public int GetPosition(int index) => _tree[index].Position;

        public IEnumerable<int> GetPositions(T value) => _positions.Where(item => Equals(item.Value, value)).Select(item => item.Position);

        /// <summary>
        /// Re-sorts the tree and refreshes SortedPosition of every item.
        /// </summary>
        public void Rebuild()
        {
            _tree.Sort(_comparer);
            UpdateSortedPositions(0);
        }

        internal IEnumerable<MapItemInfo> GetItems() => _tree.Select(i => new MapItemInfo(i.Value, i.Position));

        private void UpdateSortedPositions(int treeIndex)
        {
            for (var i = treeIndex; i < _tree.Count; i++)
            {
                _tree[i].SortedPosition = i;
            }
        }

        /// <summary>
        /// Adds a sorted item using a binary search to find its correct position.
        /// The positions of the items to the right of the new item are updated.
        /// </summary>
        /// <param name="newItem">The item to add.</param>
        private void Add(MapItem newItem)
        {
            Guard.ArgumentIsNotNull(newItem, nameof(newItem));

            // Among equal keys the new item sorts first, so it lands before existing equals.
            var index = _tree.BinarySearch(newItem, new InsertFirstComparerDecorator(_comparer, newItem));
            if (index < 0) index = ~index;
            _tree.Insert(index, newItem);

            UpdateSortedPositions(index);

            // Shifts later original positions up by one before inserting, keeping Position equal
            // to list index.
            for (var i = newItem.Position; i < _positions.Count; i++) _positions[i].Position = i + 1;

            _positions.Insert(newItem.Position, newItem);
        }

        /// <summary>
        /// Gets an index of specified item
        /// </summary>
        private int GetIndex(MapItem item)
        {
            Guard.ArgumentIsNotNull(item, nameof(item));

            return item.SortedPosition;
        }

        /// <summary>
        /// Determines whether replaced item's position has changed.
        /// </summary>
        /// <param name="oldIndex">The old index.</param>
        /// <param name="items">The list.</param>
        /// <param name="item">The item.</param>
        private bool PositionChanged(int oldIndex, List<MapItem> items, MapItem item)
        {
            var positionChanged = false;

            // Checks only the immediate neighbours; if neither is out of order the whole list is
            // still sorted.
            if (oldIndex > 0)
            {
                var previousItem = items[oldIndex - 1];
                positionChanged = _comparer.Compare(previousItem, item) > 0;
            }

            if (!positionChanged && oldIndex < items.Count - 1)
            {
                var nextItem = items[oldIndex + 1];
                positionChanged = _comparer.Compare(nextItem, item) < 0;
            }

            return positionChanged;
        }


        internal class MapItemInfo
        {
            public readonly T _Value;
            public readonly int _Position;

            public MapItemInfo(T value, int position)
            {
                _Value = value;
                _Position = position;
            }
        }

        /// <summary>
        /// Item stored in map
        /// </summary>
        private class MapItem
        {
            public MapItem(T value, int position)
            {
                Value = value;
                Position = position;
            }

            /// <summary>
            /// Position of the item in original list
            /// </summary>
            public int Position { get; set; }

            /// <summary>
            /// Index of the item in sorted list
            /// </summary>
            public int SortedPosition { get; set; }

            /// <summary>
            /// The value
            /// </summary>
            public T Value { get; set; }

            public override string ToString() => string.Format("{0}, {1}", Position, Value);
        }

        /// <summary>
        /// A wrapper comparer for inserting the specified item first for equal items.
        /// </summary>
        private class InsertFirstComparerDecorator : IComparer<MapItem>
        {
            private readonly IComparer<MapItem> _comparer;
            private readonly MapItem _insertFirst;

            public InsertFirstComparerDecorator(IComparer<MapItem> comparer, MapItem insertFirst)
            {
                _comparer = comparer;
                _insertFirst = insertFirst;
            }

            /// <summary>
            /// Compares two instances of MapItem. Wrapps a comparer and "inserts" the second item first.
            /// </summary>
            public int Compare(MapItem x, MapItem y)
            {
                // Reference equality short-circuits so an item never compares against itself.
                if (x == y) return 0; // don't compare items, which have to be equal according to references
                var comparerResult = _comparer.Compare(x, y);
                if (comparerResult != 0) return comparerResult;
                // Ties break in favour of the item being inserted, placing it before its equals.
                if (x == _insertFirst) return -1;
                if (y == _insertFirst) return 1;
                return comparerResult;
            }
        }

        private class MapItemComparer : IComparer<MapItem>
        {
            private readonly IComparer<T> _comparer;

            public MapItemComparer(IComparer<T> comparer)
            {
                _comparer = comparer;
            }

            public int Compare(MapItem x, MapItem y)
            {
                return SortContext.Compare(x, y, _comparer);
            }
        }

        /// <summary>
        /// Caches evaluated sort-key values per sorting column and original position for one batch
        /// sort.
        /// </summary>
        private class SortContext
        {
            // cache is relevant only for one batch sort, therefore it is thread-local
            [ThreadStatic]
            private static SortContext _current;

            private readonly Container<object>[][] _cache;
            private readonly IGridBoxRowComparer<T> _gridBoxRowComparer;
            private readonly GridBoxSortDescription[] _sortings;
            private readonly List<MapItem> _positions;

            public SortContext(List<MapItem> positions, IComparer<T> comparer)
            {
                _positions = positions;
                _gridBoxRowComparer = comparer as IGridBoxRowComparer<T>;
                if (_gridBoxRowComparer != null)
                {
                    _sortings = _gridBoxRowComparer.Sortings.ToArray();

                    // We do not prepopulate the cache in case, when more than 1 sorting is applied
                    _cache = new Container<object>[_sortings.Length][];

                    if (_sortings.Length != 0)
                    {
                        _cache[0] = new Container<object>[positions.Count];
                        var sortDescription = _sortings[0];
                        for (var j = 0; j < positions.Count; j++)
                        {
                            _cache[0][j] =
                                new Container<object>(sortDescription.ValueEvaluator.Evaluate(positions[j].Value));
                        }
                    }
                }
            }

            public static IDisposable OpenCurrent(List<MapItem> positions, IComparer<T> comparer)
            {
                _current = new SortContext(positions, comparer);
                return Disposable.Create(() => _current = null);
            }

            public static int Compare(MapItem first, MapItem second, IComparer<T> fallBackComparer)
            {
                // Comparing an item with itself is 0 regardless of sort state.
                if (first == second) return 0;

                if (_current != null)
                {
                    return _current.CompareItems(first, second, fallBackComparer);
                }
                else
                {
                    // The operation has already been closed and some container is still sorting it
                    return FallbackCompare(first, second, fallBackComparer);
                }
            }

            private static int FallbackCompare(MapItem first, MapItem second, IComparer<T> fallBackComparer)
            {
                var result = fallBackComparer.Compare(first.Value, second.Value);
                if (result != 0) return result;
                // Ties fall back to original position so the order is stable and total.
                return Comparer<int>.Default.Compare(first.Position, second.Position);
            }

            private int CompareItems(MapItem first, MapItem second, IComparer<T> fallBackComparer)
            {
                if (_cache == null)
                {
                    // IGridBoxRowComparer not implemented
                    return FallbackCompare(first, second, fallBackComparer);
                }

                for (var i = 0; i < _sortings.Length; i++)
                {
                    var sortDescription = _sortings[i];
                    var x = GetOrUpdateValue(first, i, sortDescription);
                    var y = GetOrUpdateValue(second, i, sortDescription);
                    // Column values compare culture-invariantly; descending sortings flip the
                    // sign.
                    var result = Comparer.DefaultInvariant.Compare(x, y);
                    if (result != 0)
                    {
                        return sortDescription.SortDescription.Direction == ListSortDirection.Ascending
                            ? result
                            : -result;
                    }
                }

                // All sorting keys equal: original position decides, keeping the sort stable.
                return Comparer<int>.Default.Compare(first.Position, second.Position);
            }

            private object GetOrUpdateValue(MapItem mapItem, int index, GridBoxSortDescription sortDescription)
            {
                if (_cache[index] == null)
                {
                    // cache was not preinitialized
                    _cache[index] = new Container<object>[_positions.Count];
                }

                // Cache is indexed by original Position, so positions must not change during one
                // batch sort.
                var container = _cache[index][mapItem.Position];
                if (!container.HasValue)
                {
                    // inialize the value
                    container = new Container<object>(sortDescription.ValueEvaluator.Evaluate(mapItem.Value));
                    _cache[index][mapItem.Position] = container;
                }

                return container.Value;
            }
        }
    }
}
