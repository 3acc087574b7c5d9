/*
 * Holds one named list of intent values and a cursor over it. A non-iterating parameter is set on
 * its first value at construction and returns it on every GetNextValue call. An iterating one
 * advances on each call and throws once the list is used up: for values x and y it gives x, then
 * y, then an exception.
 */
using System.Collections.Generic;
using System.Linq;
using BrariVan.Toolbar.Opus.Service.Contracts;

namespace BrariVan.Toolbar.Opus.Service.Serialization {

    internal class IntentParameter {

        #region ctors

        /// <summary>
        /// Takes the other parameter's next value, advancing it when it iterates, and freezes that
        /// value as a single-value, non-iterating parameter.
        /// </summary>
        public IntentParameter(IntentParameter other) : this(other._key, Enumerable.Repeat(other.GetNextValue(), 1), false)
        {
        }

        public IntentParameter(string key, IEnumerable<string> values, bool iterateValues) {

            _key = key;

            _iterateValues = iterateValues;

            _values = new List<string>(values);

            if (_values.Count == 0) {
                throw new OpusException("Intent parameter has no values", _key);

            }
            _enumerator = _values.GetEnumerator();

            if (!_iterateValues) {
                MoveNext();
            }
        }

        #endregion

        #region Properties

        public string Key {
            get { return _key; }
        }

        public IList<string> Values {
            get { return _values; }
        }

        public bool IterateValues {
            get { return _iterateValues; }
        }

        #endregion

        #region Methods


        public string GetNextValue() {
            if (_iterateValues) {
                MoveNext();

            }

            return _enumerator.Current;
        }

        private void MoveNext() {
            if (_enumerator.MoveNext()) {
                return;
            }
            throw new OpusException("Intent parameter has no more values", _key);
        }

        #endregion

        #region Implementation

        private readonly string _key;
        private readonly List<string> _values;
        private readonly bool _iterateValues;
        /// <summary>
        /// Held as the interface so the boxed List enumerator keeps its position between calls. The
        /// list must not change after construction, or the next move throws.
        /// </summary>
        private readonly IEnumerator<string> _enumerator;

        #endregion
    }

}
