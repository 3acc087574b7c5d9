/*
 * Wraps a List<T> so that each IList<T> member runs under one private lock, which makes single
 * calls atomic across threads. A sequence of calls is not atomic as a whole: another thread can
 * change the list between them, for example between reading Count and reading the indexer.
 */
using System.Collections;
using System.Collections.Generic;

namespace BrariVan.Common.Collections
{
    /// <summary>
    /// A list whose every read and write takes one lock; enumeration runs over a copy taken under
    /// the lock, so it never sees a change made meanwhile.
    /// </summary>
    public sealed class ConcurrentList<T> : IList<T>
    {
        /// <summary>
        /// Holds its own copy of the source items, so later changes to the sequence passed in do
        /// not reach this list.
        /// </summary>
        private readonly List<T> _items;
        private readonly object _lock = new object();

        public ConcurrentList(IEnumerable<T> items)
        {
            Guard.ArgumentIsNotNull(items, nameof(items));
            _items = new List<T>(items);
        }

        public T this[int index]
        {
            get { lock (_lock) { return _items[index]; } }
            set { lock (_lock) { _items[index] = value; } }
        }

        public int Count
        {
            get { lock (_lock) { return _items.Count; } }
        }

        public bool IsReadOnly => false;

        public void Add(T item) { lock (_lock) { _items.Add(item); } }

        public void Clear() { lock (_lock) { _items.Clear(); } }

        public bool Contains(T item) { lock (_lock) { return _items.Contains(item); } }

        public void CopyTo(T[] array, int arrayIndex) { lock (_lock) { _items.CopyTo(array, arrayIndex); } }

        public int IndexOf(T item) { lock (_lock) { return _items.IndexOf(item); } }

        public void Insert(int index, T item) { lock (_lock) { _items.Insert(index, item); } }

        public bool Remove(T item) { lock (_lock) { return _items.Remove(item); } }

        public void RemoveAt(int index) { lock (_lock) { _items.RemoveAt(index); } }

        public IEnumerator<T> GetEnumerator()
        {
            lock (_lock)
            {
                // The copy is made inside the lock but walked after the lock is released, so a
                // loop body may add or remove items of this list without a collection-modified
                // exception; each enumeration costs one copy of every item.
                return ((IEnumerable<T>)_items.ToArray()).GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
