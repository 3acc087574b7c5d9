/*
 * An ObservableCollection<T> that adds, inserts or removes a run of items with one list operation.
 * It then raises one Add or Remove CollectionChanged event per item, followed by a single pair of
 * Count and Item[] property notifications. The items are written straight into the backing list
 * taken from base.Items, so the base class's per-item insert and remove hooks are bypassed and all
 * notifications come from this class. Each mutating method calls CheckReentrancy before changing
 * the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;

using BrariVan.Common;

namespace BrariVan.Scaffolding.Collections
{
    [SuppressMessage("ReSharper", "IdentifierTypo")]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public sealed class RangeObservableCollection<T> : ObservableCollection<T>, IRangeList<T>, IReadonlyObservableCollection<T>
    {
        [NotNull] private readonly List<T> _list
;

        public RangeObservableCollection()
        {
            // With the parameterless ObservableCollection constructor, base.Items is the List<T>
            // created by Collection<T>. This is the only constructor here, so the cast always
            // finds a List<T> and exposes its range methods.
            _list = (List<T>) (object) base.Items;
        }

        public void AddRange([NotNull] IEnumerable<T> items)
        {
            Guard.ArgumentIsNotNull(items, nameof(items));

            CheckReentrancy();

            var startIndex = _list.Count;

            _list.AddRange(items);

            // The items are already in the list when the events fire, so each Add event carries
            // the item's final index. For example, adding 3 items to a list of 5 raises events for
            // indexes 5, 6 and 7.
            NotifyAdd(startIndex, _list.Count);
        }


        public void InsertRange(Int32 startIndex, [NotNull] IEnumerable<T> items)
        {
            Guard.ArgumentIsNotNull(items, nameof(items));
            // startIndex must be strictly below Count, so an insert at the end position, or into
            // an empty list, is rejected here; AddRange covers that case.
            Guard.IsTrue(startIndex >= 0 && startIndex < _list.Count);

            CheckReentrancy();

            Int32 oldCount = _list.Count;


            _list.InsertRange(startIndex, items);

            // The end index is startIndex plus the number of items actually inserted. For example,
            // inserting 2 items at index 1 into 4 items gives oldCount 4 and a new Count of 6, so
            // events are raised for indexes 1 and 2.
            NotifyAdd(startIndex, startIndex + _list.Count - oldCount);
        }

        public void RemoveRange(int startIndex, int count)
        {
            Guard.IsTrue(startIndex >= 0 && startIndex < _list.Count);
            Guard.IsTrue(startIndex+count <=_list.Count);

            // A count of zero returns without a reentrancy check and without any event. The guards
            // above still require startIndex to be a valid index.
            if (count == 0) return;

            CheckReentrancy();

            var endIndex = startIndex + count - 1;

            // Remove events run from the highest index down, each after its item leaves the list.
            for (int i = endIndex; i >= startIndex; i--)
            {
                // Working downward leaves the indexes of the items still to be removed unchanged,
                // so each event's index is the position the item had just before it left. For
                // example, removing 2 items at index 3 raises Remove events for index 4, then for
                // index 3.
                var item = _list[i];
                _list.RemoveRange(i, 1);
                var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, i);
                OnCollectionChanged(args);
            }
            RaiseCollectionChanged();
        }

        /// <summary>
        /// Raises an Add event for each index in the half-open range from start to end, reading the
        /// item now stored there. After that it raises the property notifications once for the
        /// whole run.
        /// </summary>
        private void NotifyAdd(int start, int end)
        {
            for (int i = start; i < end; i++)
            {
                var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, _list[i], i);
                OnCollectionChanged(args);
            }
            RaiseCollectionChanged();
        }

        private void RaiseCollectionChanged()
        {
            // These are the property names that ObservableCollection uses for the size and the
            // indexer, so bindings refresh both values.
            OnPropertyChanged(WellKnownPropertyChnagedEventArgs.CountPropertyChangedEventArgs);
            OnPropertyChanged(WellKnownPropertyChnagedEventArgs.IndexerPropertyChangedEventArgs);
        }
    }
}
