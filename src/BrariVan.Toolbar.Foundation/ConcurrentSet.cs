/*
 * A thread-safe set that stores items as the keys of a ConcurrentDictionary, with an unused byte
 * as each value. Membership, add, remove and count map directly onto the dictionary's key
 * operations. Add and Remove report whether the call changed the set, so adding a duplicate
 * returns false.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace BrariVan.Toolbar.Foundation
{
    /// <summary>
    /// A Set Implementation based on ConcurrentDictionary
    /// </summary>
    public class ConcurrentSet<T> : IEnumerable<T>
    {
        private readonly ConcurrentDictionary<T, byte> _innerSet;

        public ConcurrentSet()
        {
            _innerSet = new ConcurrentDictionary<T, byte>();
        }

        public ConcurrentSet(IEqualityComparer<T> comparer)
        {
            _innerSet = new ConcurrentDictionary<T, byte>(comparer);
        }

        /// <summary>
        /// Uses the default comparer. A null collection throws when the loop enumerates it.
        /// </summary>
        public ConcurrentSet(IEnumerable<T> collection) : this()
        {
            foreach (var item in collection)
            {
                Add(item);
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            // The Keys property returns a snapshot, so changes made during enumeration do not show
            // up in this enumerator.
            return _innerSet.Keys.GetEnumerator();
        }

        public void Clear()
        {
            _innerSet.Clear();
        }

        public bool Contains(T item)
        {
            return _innerSet.ContainsKey(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            _innerSet.Keys.CopyTo(array,arrayIndex);
        }

        public bool Remove(T item)
        {
            byte value;
            return _innerSet.TryRemove(item, out value);
        }

        public int Count => _innerSet.Count;

        public bool Add(T item)
        {
            return _innerSet.TryAdd(item, 0);
        }

        public T[] ToArray()
        {
            return _innerSet.Keys.ToArray();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
