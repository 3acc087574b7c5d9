/*
 * Tracks which items of a source list pass a filter and where each visible one sits in the
 * filtered view. _filteredItems holds one entry per source item in source order, so an entry's
 * list position is its source index; its DestinationIndex is its filtered index, or -1 when
 * hidden, and visible entries carry 0, 1, 2... in order. The Source methods apply a source edit
 * and return the filtered index it affects, and the Destination methods map a filtered-view edit
 * to a source position; both keep the numbering by shifting later entries with
 * UpdateDestinationIndexes. ResetSource and SetFilter renumber everything from scratch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Common;

namespace BrariVan.Controls.GridBox
{
    internal class FilteredList<T> : IFilteredList<T>
    {
        private List<FilteredItem> _filteredItems = new List<FilteredItem>();
        /// <summary>
        /// Null until SetFilter runs, and MatchFilter then treats every item as visible.
        /// </summary>
        private IFilterMatcher<T> _filter;

        private class FilteredItem
        {
            public int DestinationIndex { get; set; }
            public T Value { get; set; }
        }

        /// <summary>
        /// Yields visible values only; because visible entries are numbered in list order, source
        /// order is also filtered order.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            return _filteredItems
                .Where(i => i.DestinationIndex >= 0)
                .Select(i => i.Value)
                .GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Example: entries [0, -1, 1] and a matching insert at 2: GetNextFilterIndex(2) skips the
        /// hidden entry and returns 1, the entry holding 1 becomes 2, and the new entry is stored
        /// as 1. A value that fails the filter is stored as -1, shifts nothing and -1 is returned.
        /// </summary>
        public int InsertSource(int sourceIndex, T newValue)
        {
            Guard.IsTrue(sourceIndex >= 0, () => "Index should be non-negative");
            Guard.IsTrue(sourceIndex <= _filteredItems.Count, () => "Index should be less or equal than current source items count");

            int nextFiteredIndex = -1;

            if (MatchFilter(newValue))
            {
                nextFiteredIndex = GetNextFilterIndex(sourceIndex);
                // Shifting runs before the insert, so the entry now at sourceIndex and all after
                // it, which end up behind the new item, each gain one.
                UpdateDestinationIndexes(sourceIndex, 1);
            }

            FilteredItem item = new FilteredItem { DestinationIndex = nextFiteredIndex, Value = newValue };
            _filteredItems.Insert(sourceIndex, item);

            return nextFiteredIndex;
        }

        /// <summary>
        /// Returns the removed entry's filtered index, or -1 when it was hidden, in which case no
        /// later index changes.
        /// </summary>
        public int RemoveSource(int sourceIndex)
        {
            Guard.ArgumentSatisfies(sourceIndex >= 0, "sourceIndex", "Index should be non-negative");
            Guard.ArgumentSatisfies(sourceIndex < _filteredItems.Count, "sourceIndex", "Index should be less than current source items count");

            FilteredItem item = _filteredItems[sourceIndex];
            if (item.DestinationIndex >= 0)
            {
                UpdateDestinationIndexes(sourceIndex + 1, -1);
            }

            _filteredItems.RemoveAt(sourceIndex);
            return item.DestinationIndex;
        }

        /// <summary>
        /// Moves the entry at oldSourceIndex to newSourceIndex with a new value and re-checks the
        /// filter; oldFilteredIndex receives its previous filtered index and the result is its new
        /// one, -1 meaning hidden. All shifting uses positions from before the RemoveAt/Insert
        /// pair, so that pair must stay after it.
        /// </summary>
        public int ReplaceSource(int oldSourceIndex, int newSourceIndex, T newValue, out int oldFilteredIndex)
        {
            Guard.ArgumentSatisfies(oldSourceIndex >= 0, "oldSourceIndex", "Old index should be non-negative");
            Guard.ArgumentSatisfies(oldSourceIndex <= _filteredItems.Count, "oldSourceIndex", "Old index should be less than current source items count");

            Guard.ArgumentSatisfies(newSourceIndex >= 0, "newSourceIndex", "New index should be non-negative");
            Guard.ArgumentSatisfies(oldSourceIndex < _filteredItems.Count, "oldSourceIndex", "Old index should be less than current source items count");

            bool matchFilter = MatchFilter(newValue);
            var item = _filteredItems[oldSourceIndex];
            oldFilteredIndex = item.DestinationIndex;
            item.Value = newValue;

            if (oldSourceIndex != newSourceIndex)
            {
                if (newSourceIndex > oldSourceIndex)
                {
                    // old item moves forward
                    if (oldFilteredIndex >= 0)
                    {
                        // Entries passed over, old+1 through new, now sit before the item, so each
                        // loses one. Example: [A0, B1, C2, D3] moving A from 0 to 2 gives B0 and
                        // C1, and A later takes 2 from GetNextFilterIndex.
                        UpdateDestinationIndexes(oldSourceIndex + 1, newSourceIndex + 1, -1);

                        if (!matchFilter)
                        {
                            // Now hidden, so entries past its new spot also lose the slot it held.
                            UpdateDestinationIndexes(newSourceIndex + 1, -1);
                        }
                    }

                    if (matchFilter && oldFilteredIndex < 0)
                    {
                        // A newly visible item adds a slot for every entry past its new spot;
                        // entries it passed over keep their numbers because it was hidden before
                        // them.
                        UpdateDestinationIndexes(newSourceIndex + 1, 1);
                    }
                }
                else
                {
                    // old item moves backward
                    if (matchFilter)
                    {
                        if (oldFilteredIndex < 0)
                        {
                            // Newly visible: every entry from its new spot on, including those
                            // past its old spot, gains one.
                            UpdateDestinationIndexes(newSourceIndex, 1);
                        }
                        else
                        {
                            // Still visible: only the entries it jumps ahead of, new through
                            // old-1, gain one; entries past the old spot keep their numbers.
                            UpdateDestinationIndexes(newSourceIndex, oldSourceIndex, 1);
                        }
                    }
                    else
                    {
                        if (oldFilteredIndex >= 0)
                        {
                            // Now hidden: entries from the old spot on lose one; the item's own
                            // entry is among them but is set to -1 below.
                            UpdateDestinationIndexes(oldSourceIndex, -1);
                        }
                    }
                }

                _filteredItems.RemoveAt(oldSourceIndex);
                _filteredItems.Insert(newSourceIndex, item);
                if (matchFilter)
                {
                    // After reinsertion the numbering before newSourceIndex is already final, so
                    // the item takes one past the nearest visible entry ahead of it.
                    item.DestinationIndex = GetNextFilterIndex(newSourceIndex);
                }
                else
                {
                    item.DestinationIndex = -1;
                }
            }
            else
            {
                // In place, an entry that stays visible or stays hidden keeps its index; only a
                // change of visibility shifts later entries.
                if (matchFilter)
                {
                    if (oldFilteredIndex < 0)
                    {
                        item.DestinationIndex = GetNextFilterIndex(newSourceIndex);
                        UpdateDestinationIndexes(oldSourceIndex + 1, 1);
                    }
                }
                else
                {
                    if (oldFilteredIndex >= 0)
                    {
                        item.DestinationIndex = -1;
                        UpdateDestinationIndexes(oldSourceIndex + 1, -1);
                    }
                }
            }

            return item.DestinationIndex;
        }

        /// <summary>
        /// Inserts so the new value appears at destinationIndex, ahead of the item now there or at
        /// the end; filtered is true when the value fails the filter and is stored hidden. Returns
        /// the source position used.
        /// </summary>
        public int InsertDestination(int destinationIndex, T newValue, out bool filtered)
        {
            Guard.ArgumentSatisfies(destinationIndex >= 0, "destinationIndex", "Index should be non-negative");
            Guard.ArgumentSatisfies(destinationIndex <= _filteredItems.Count, "destinationIndex", "Index should be less or equal than current source items count");


            int newSourceIndex = FindSourceIndexForInsert(destinationIndex);
            filtered = InsertSource(newSourceIndex, newValue) < 0;

            return newSourceIndex;
        }

        public int RemoveDestination(int destinationIndex)
        {
            Guard.ArgumentSatisfies(destinationIndex >= 0, "destinationIndex", "Index should be non-negative");
            Guard.ArgumentSatisfies(destinationIndex < _filteredItems.Count, "destinationIndex", "Index should be less than current source items count");

            int sourceIndex = FindSourceIndex(destinationIndex);
            Guard.ArgumentSatisfies(sourceIndex >= 0, "destinationIndex", "Can not find corresponding source item.");

            RemoveSource(sourceIndex);
            return sourceIndex;
        }

        /// <summary>
        /// Sets the value of the item at oldDestinationIndex, moves it so it would sit at
        /// newDestinationIndex, and reports its old source position and whether it is now filtered
        /// out; returns its new source position.
        /// </summary>
        public int ReplaceDestination(int oldDestinationIndex, int newDestinationIndex, T newValue, out int oldSourcePosition, out bool filtered)
        {
            oldSourcePosition = FindSourceIndex(oldDestinationIndex);
            Guard.ArgumentSatisfies(oldSourcePosition >= 0, "oldDestinationIndex", "Can not find corresponding source item.");

            FilteredItem item = _filteredItems[oldSourcePosition];
            item.Value = newValue;

            filtered = !MatchFilter(newValue);

            // With no move, a still-visible item keeps its index; a filtered one is hidden and
            // later entries lose one.
            if (oldDestinationIndex == newDestinationIndex)
            {
                if (filtered)
                {
                    item.DestinationIndex = -1;
                    UpdateDestinationIndexes(oldSourcePosition + 1, -1);
                }

                return oldSourcePosition;
            }

            int newSourceIndex;
            if (oldDestinationIndex < newDestinationIndex)
            {
                // Lands just before the entry holding newDestinationIndex + 1, or at the end when
                // appending. Example: [A0, B1, h, C2, D3] moving 0 to 2 finds D at 4, giving 3;
                // after removing A, B and C become 0 and 1, and A goes to 3 before D and takes 2.
                newSourceIndex = FindSourceIndexForInsert(newDestinationIndex + 1) - 1;
                _filteredItems.RemoveAt(oldSourcePosition);
                // Runs after RemoveAt, so the range covers exactly the entries the item is moved
                // past, each losing one.
                UpdateDestinationIndexes(oldSourcePosition, newSourceIndex, -1);
                _filteredItems.Insert(newSourceIndex, item);

                if (filtered)
                {
                    UpdateDestinationIndexes(newSourceIndex + 1, -1);
                }
            }
            else
            {
                // Moving back, the item takes the position of the entry now holding
                // newDestinationIndex; removing from a later position leaves that position
                // unchanged.
                newSourceIndex = FindSourceIndex(newDestinationIndex);
                _filteredItems.RemoveAt(oldSourcePosition);
                _filteredItems.Insert(newSourceIndex, item);

                if (filtered)
                {
                    // Hidden: entries it jumped over keep their numbers, and only those past its
                    // old position lose one.
                    UpdateDestinationIndexes(oldSourcePosition + 1, -1);
                }
                else
                {
                    // Still visible: the entries it jumped over, now at newSourceIndex+1 through
                    // oldSourcePosition, each gain one.
                    UpdateDestinationIndexes(newSourceIndex + 1, oldSourcePosition + 1, 1);
                }
            }

            if (filtered)
            {
                item.DestinationIndex = -1;
            }
            else
            {
                item.DestinationIndex = newDestinationIndex;
            }

            return newSourceIndex;
        }

        /// <summary>
        /// Replaces all entries with the given items, numbering those that pass the current filter
        /// 0, 1, 2... and marking the rest -1.
        /// </summary>
        public void ResetSource(IEnumerable<T> items)
        {
            Guard.ArgumentIsNotNull(items, "items");

            _filteredItems = new List<FilteredItem>();

            int filteredIndex = 0;
            foreach (var item in items)
            {
                var newItem = new FilteredItem { Value = item };
                if (MatchFilter(item))
                {
                    newItem.DestinationIndex = filteredIndex;
                    filteredIndex++;
                }
                else
                {
                    newItem.DestinationIndex = -1;
                }
                _filteredItems.Add(newItem);
            }
        }

        /// <summary>
        /// Keeps the entries and values and renumbers them against the new filter; null makes every
        /// item visible.
        /// </summary>
        public void SetFilter(IFilterMatcher<T> filter)
        {
            _filter = filter;

            int filteredIndex = 0;
            foreach (var item in _filteredItems)
            {
                if (MatchFilter(item.Value))
                {
                    item.DestinationIndex = filteredIndex;
                    filteredIndex++;
                }
                else
                {
                    item.DestinationIndex = -1;
                }
            }
        }

        internal KeyValuePair<T, int>[] GetDataForCheck()
        {
            return _filteredItems
                .Select(f => new KeyValuePair<T, int>(f.Value, f.DestinationIndex))
                .ToArray();
        }

        /// <summary>
        /// Returns the source position of the visible entry holding destinationIndex. The scan
        /// starts at position destinationIndex because an entry numbered d has at least d entries
        /// before it; the guard holds since the scan stops at the first entry numbered d, and
        /// entries before it carry smaller numbers or -1.
        /// </summary>
        private int FindSourceIndexForInsert(int destinationIndex)
        {
            int sourceIndex = -1;

            for (int i = destinationIndex; i < _filteredItems.Count; i++)
            {
                FilteredItem item = _filteredItems[i];
                Guard.IsTrue(item.DestinationIndex <= destinationIndex);

                if (item.DestinationIndex == destinationIndex)
                {
                    sourceIndex = i;
                    break;
                }
            }

            if (sourceIndex < 0)
            {
                // Appending is allowed only when the target is one past the last visible index.
                // Example: visible indexes 0..4, so only a destinationIndex of 5 may be appended.
                // The loop may read no entries, or only hidden ones, so the last visible entry in
                // the whole list decides.
                if (GetNextFilterIndex(_filteredItems.Count) == destinationIndex)
                {
                    sourceIndex = _filteredItems.Count;
                }
                else
                {
                    Guard.ArgumentSatisfies(false, "destinationIndex", "Destination index is too big. Should be less or equal than destination items count.");
                }
            }

            return sourceIndex;
        }

        private int FindSourceIndex(int destinationIndex)
        {
            int sourceIndex = -1;

            for (int i = destinationIndex; i < _filteredItems.Count; i++)
            {
                FilteredItem item = _filteredItems[i];
                Guard.IsTrue(item.DestinationIndex <= destinationIndex);

                if (item.DestinationIndex == destinationIndex)
                {
                    sourceIndex = i;
                    break;
                }
            }

            return sourceIndex;
        }

        private void UpdateDestinationIndexes(int startingIndex, int delta)
        {
            UpdateDestinationIndexes(startingIndex, _filteredItems.Count, delta);
        }

        /// <summary>
        /// Adds delta to the filtered index of each visible entry in the half-open range
        /// [startingIndex, upperBound), clamped to the list; hidden entries stay -1 and an empty or
        /// inverted range changes nothing.
        /// </summary>
        private void UpdateDestinationIndexes(int startingIndex, int upperBound, int delta)
        {
            if (upperBound > _filteredItems.Count)
            {
                upperBound = _filteredItems.Count;
            }
            if (startingIndex < 0)
            {
                startingIndex = 0;
            }

            if (startingIndex > upperBound)
            {
                return;
            }

            for (int i = startingIndex; i < upperBound; i++)
            {
                var item = _filteredItems[i];
                var index = item.DestinationIndex;
                if (index >= 0)
                {
                    _filteredItems[i].DestinationIndex = index + delta;
                }
            }
        }

        private bool MatchFilter(T value)
        {
            return _filter == null || _filter.Match(value);
        }

        /// <summary>
        /// Returns one past the filtered index of the nearest visible entry before newSourceIndex,
        /// or 0 when there is none. Example: entries [0, -1, 1, -1] and position 4 yields 2;
        /// position 1 yields 1.
        /// </summary>
        private int GetNextFilterIndex(int newSourceIndex)
        {
            var nextFilteredIndex = -1;
            for (int i = newSourceIndex - 1; i >= 0; i--)
            {
                var index = _filteredItems[i].DestinationIndex;
                if (index >= 0)
                {
                    nextFilteredIndex = index;
                    break;
                }
            }
            nextFilteredIndex++;
            return nextFilteredIndex;
        }
    }
}
