namespace Xceed.Wpf.AvalonDock.Controls
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Maps values to keys that are held by weak reference, so the mapping does not keep the keys alive.
    /// Entries whose keys have been collected are removed on the next access.
    /// </summary>
    sealed class WeakDictionary<TKey, TValue> where TKey:class
    {
        /// <summary>
        /// Parallel lists: _keys[i] pairs with _values[i], so every add and remove must change both
        /// at the same index.
        /// </summary>
        readonly List<WeakReference> _keys = new List<WeakReference>();
        readonly List<TValue> _values = new List<TValue>();

        public TValue this[TKey key]
        {
            get
            {
                TValue value;
                // A missing key throws here, while GetValue returns false.
                if( !GetValue( key, out value ) )
                    throw new System.ArgumentException();
                return value;
            }
            set
            {
                SetValue( key, value );
            }
        }

        /// <summary>
        /// Determines whether the WeakDictionary contains a value associated with the specified key.
        /// </summary>
        public bool ContainsKey( TKey key )
        {
            CollectGarbage();
            // == on a class-constrained type compares references, so keys match by identity, not
            // Equals. Lookup is a linear scan.
            return -1 != _keys.FindIndex( k => k.GetValueOrDefault<TKey>() == key );
        }

        /// <summary>
        /// Attempts to get the value associated with the specified key.
        /// </summary>
        /// <param name="key">The key of the value to get.</param>
        /// <param name="value">When this method returns, contains the value associated with the specified key, if the key is found; otherwise, the default value for the type of the value parameter.</param>
        /// <returns>True if the WeakDictionary contains an element with the specified key; otherwise, False.</returns>
        public bool GetValue( TKey key, out TValue value )
        {
            CollectGarbage();
            var index = _keys.FindIndex( k => k.GetValueOrDefault<TKey>() == key ); // found this key?
            value = default( TValue );
            if( -1 == index )
                return false;
            value = _values[index];
            return true;
        }

        /// <summary>
        /// Sets the value associated with the specified key.
        /// </summary>
        public void SetValue( TKey key, TValue value )
        {
            CollectGarbage();
            var index = _keys.FindIndex( k => k.GetValueOrDefault<TKey>() == key ); // found this key?
            if( index > -1 )
            {
                _values[index] = value;
                return;
            }
            _values.Add( value );
            // Only the key is held weakly. A stored value that references its key keeps that key
            // alive.
            _keys.Add( new WeakReference( key ) );
        }

        void CollectGarbage()
        {
            int idx = 0;
            do
            {
                // The search resumes at idx because RemoveAt shifts the next entry into that slot.
                // With dead keys at 1 and 2, removing 1 moves the old 2 to index 1, and the next
                // search finds it there.
                idx = _keys.FindIndex( idx, k => !k.IsAlive );
                if( idx >= 0 )
                {
                    _keys.RemoveAt( idx );
                    _values.RemoveAt( idx );
                }
            } while( idx >= 0 );
        }
    }
}
