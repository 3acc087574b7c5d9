/*
 * Wraps a ReadOnlyCollection behind IReadOnlyArray, exposing enumeration, an indexer and Length.
 * Whether later changes to a source list show through depends on which constructor was used.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace BrariVan.Toolbar.Foundation.Collections
{
    public class ReadOnlyArray<T> : IReadOnlyArray<T>
    {
        public static readonly ReadOnlyArray<T> Empty = new ReadOnlyArray<T>();

        private readonly ReadOnlyCollection<T> _innerCollection;

        private ReadOnlyArray()
        {
            _innerCollection = new ReadOnlyCollection<T>(new List<T>());
        }

        public ReadOnlyArray(ReadOnlyCollection<T> readOnlyCollection)
        {
            _innerCollection = readOnlyCollection;
        }

        /// <summary>
        /// Wraps the list without copying, so later edits to that list are visible through this
        /// array.
        /// </summary>
        public ReadOnlyArray(List<T> list)
        {
            _innerCollection = list.AsReadOnly();
        }

        /// <summary>
        /// Copies the sequence into a new list, so this array is a snapshot and the sequence is
        /// enumerated only once, here.
        /// </summary>
        public ReadOnlyArray(IEnumerable<T> enumerable)
        {
            _innerCollection = new ReadOnlyCollection<T>(new List<T>(enumerable));
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _innerCollection.AsEnumerable().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _innerCollection.AsEnumerable().GetEnumerator();
        }

        public T this[int index] => _innerCollection[index];

        public int Length => _innerCollection.Count;
    }
}
