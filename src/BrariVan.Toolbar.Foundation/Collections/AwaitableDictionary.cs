/*
 * Lets callers await a value by key whether it is produced before or after they ask. The first
 * call for a key, getter or setter, creates a TaskCompletionSource in a concurrent map, and every
 * later call for that key shares it. Removing a key drops the source without completing it.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Collections
{
    /// <summary>
    /// the dictionary provides an awaitable wait for a value based on key.
    /// the value can be set by SetValue or TrySetValue or removed by RemoveValue.
    /// </summary>
    public class AwaitableDictionary<TKey, TValue>
    {
        private readonly ConcurrentDictionary<TKey, TaskCompletionSource<TValue>> _containerKeys
            = new ConcurrentDictionary<TKey, TaskCompletionSource<TValue>>();

        public async Task<TValue> GetValue(TKey key)
        {
            return await _containerKeys.GetOrAdd(key, new TaskCompletionSource<TValue>()).Task;
        }

        public void SetValue(TKey key, TValue value)
        {
            // TrySetResult means only the first SetValue or SetFailed for a key takes effect;
            // later ones are ignored.
            _containerKeys.GetOrAdd(key, new TaskCompletionSource<TValue>()).TrySetResult(value);
        }

        public void SetFailed(TKey key, Exception exception)
        {
            _containerKeys.GetOrAdd(key, new TaskCompletionSource<TValue>()).TrySetException(exception);
        }

        public bool TrySetValue(TKey key, TValue value)
        {
            // Unlike SetValue, this never creates an entry: it returns false when no one has asked
            // for the key yet or the task is already completed.
            return _containerKeys.TryGetValue(key, out var state) && state.TrySetResult(value);
        }

        public void RemoveValue(TKey key)
        {
            if (_containerKeys.TryRemove(key, out var state))
            {
                if (state.Task.IsCanceled || state.Task.IsFaulted)
                {
                    state.Task.SuppressNonAwaitedExceptions();
                }
            }
        }
    }
}
