using System.Collections;
using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.Collections
{
    /// <summary>
    /// A one-to-one map looked up from either side: the indexer goes from first to second,
    /// Reverse from second to first. Adding a value that either side already holds throws.
    /// </summary>
    public class BiDictionary<TFirst, TSecond> : IEnumerable<KeyValuePair<TFirst, TSecond>>
    {
        private readonly Dictionary<TFirst, TSecond> _forward = new Dictionary<TFirst, TSecond>();
        private readonly Dictionary<TSecond, TFirst> _reverse = new Dictionary<TSecond, TFirst>();

        public IReadOnlyDictionary<TSecond, TFirst> Reverse => _reverse;

        public TSecond this[TFirst first] => _forward[first];

        public void Add(TFirst first, TSecond second)
        {
            if (_reverse.ContainsKey(second))
            {
                throw new System.ArgumentException("The second value is already mapped", nameof(second));
            }

            _forward.Add(first, second);
            _reverse.Add(second, first);
        }

        public IEnumerator<KeyValuePair<TFirst, TSecond>> GetEnumerator() => _forward.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
