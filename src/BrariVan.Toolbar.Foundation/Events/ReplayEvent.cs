/*
 * Event that remembers its last value: SetValue stores the value under a lock and notifies the
 * current handlers, and any handler added after a value was set is called at once with the stored
 * value. Reset clears the value and the set flag but keeps the handlers. The two-argument variant
 * stores a Tuple and wraps each two-argument handler in a tuple handler.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Events
{
    public class ReplayEvent<T>
    {
        private readonly object _lock = new object();

        /// <summary>
        /// Starts with a no-op handler, so the invocation in SetValue never runs against an empty
        /// delegate.
        /// </summary>
        private event Action<T> ValueChangedInternal = _ => { };
        private T _value;
        private bool _wasSet;

        public event Action<T> ValueChanged
        {
            add
            {
                bool wasSet;
                T thatValue;
                lock (_lock)
                {
                    wasSet = _wasSet;
                    thatValue = _value;
                    ValueChangedInternal += value;
                }

                // The replay uses the value copied under the lock and runs outside it; the handler
                // is also already in the list, so a concurrent SetValue may call it as well.
                if (wasSet)
                {
                    value(thatValue);
                }
            }
            remove
            {
                lock (_lock)
                {
                    ValueChangedInternal -= value;
                }
            }
        }

        public T Value
        {
            get
            {
                lock (_lock)
                {
                    return _value;
                }
            }
        }

        public void SetValue(T value)
        {
            lock (_lock)
            {
                _wasSet = true;
                _value = value;
            }
            // Handlers run after the lock is released, so a handler may call Value or SetValue
            // without blocking on this lock.
            ValueChangedInternal(value);
        }

        public void Reset()
        {
            lock (_lock)
            {
                // Once reset, a new subscriber gets no replay until the next SetValue.
                _value = default(T);
                _wasSet = false;
            }
        }
    }

    public class ReplayEvent<T1, T2> : ReplayEvent<Tuple<T1, T2>>
    {
        private readonly object _lock = new object();
        /// <summary>
        /// Maps each two-argument handler to its tuple wrapper, so remove can detach the exact
        /// delegate that add attached.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<Action<T1, T2>, Action<Tuple<T1, T2>>> _callbackMap = new System.Collections.Generic.Dictionary<Action<T1, T2>, Action<Tuple<T1, T2>>>();

        public new event Action<T1, T2> ValueChanged
        {
            add
            {
                lock (_lock)
                {
                    Action<Tuple<T1, T2>> callback;
                    if (!_callbackMap.TryGetValue(value, out callback))
                    {
                        callback = tuple => value(tuple.Item1, tuple.Item2);
                        _callbackMap.Add(value, callback);
                    }

                    // Attaching through the base add replays any stored value while this class's
                    // own lock is still held.
                    base.ValueChanged += callback;
                }
            }
            remove
            {
                lock (_lock)
                {
                    Action<Tuple<T1, T2>> callback;
                    if (_callbackMap.TryGetValue(value, out callback))
                    {
                        base.ValueChanged -= callback;
                        _callbackMap.Remove(value);
                    }
                }
            }
        }

        public void SetValue(T1 value1, T2 value2)
        {
            SetValue(Tuple.Create(value1, value2));
        }
    }
}
