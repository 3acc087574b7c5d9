/*
 * String-keyed property bag that typed state-machine contexts build their properties on. Values
 * are stored as object and cast back to the requested type on read.
 */
using System.Collections.Generic;
using BrariVan.Synapse.Messaging.Server.StateMachine;

namespace BrariVan.Synapse.Messaging.Server.Model.State
{
    internal abstract class BaseMachineContext : IMachineContext
    {
        private readonly Dictionary<string, object> _dictionary;

        protected BaseMachineContext()
        {
            _dictionary = new Dictionary<string, object>();
        }

        protected T Get<T>(string key)
        {
            object value;
            if (_dictionary.TryGetValue(key, out value))
            {
                // The cast throws InvalidCastException if the stored value has another type. A
                // missing key throws KeyNotFoundException instead of returning a default.
                return (T)value;
            }

            throw new KeyNotFoundException($"Key {key} was not found");
        }

        protected void Set<T>(string key, T value)
        {
            // Overwrites any earlier value under the same key.
            _dictionary[key] = value;
        }

        protected bool TryGet<T>(string key, out T value)
        {
            object stored;
            if (_dictionary.TryGetValue(key, out stored))
            {
                value = (T)stored;
                return true;
            }

            // Unlike Get, a missing key gives default(T) and false.
            value = default(T);
            return false;
        }
    }
}
