/*
 * Runs asynchronous callbacks one at a time, in the order their items were enqueued, and gives
 * each caller a task for its own result. The first Enqueue that finds nothing running becomes the
 * drain loop. Later Enqueue calls only queue their item, and the loop picks them up until the
 * queue is empty.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using JetBrains.Annotations;

namespace BrariVan.Synapse.Messaging.Server.Utility
{
    public class TaskConsumerProducer<T, TV>
    {
        private readonly TaskFactory _factory;

        [NotNull]
        private readonly Queue<InnerRequest> _queue;

        [NotNull]
        private readonly Func<T, Task<TV>> _executeCallback;

        /// <summary>
        /// Null when no loop is draining; checked and set only inside lock(_queue).
        /// </summary>
        private InnerRequest _current;

        public TaskConsumerProducer([NotNull] TaskFactory factory, [NotNull] Func<T, Task<TV>> executeCallback)
        {
            _factory = factory;
            _queue = new Queue<InnerRequest>();
            _executeCallback = executeCallback;
        }

        [NotNull]
        public Task<TV> Enqueue([NotNull] T item)
        {
            var tcs = new TaskCompletionSource<TV>();

            var innerRequest = new InnerRequest(item, tcs);

            Run(innerRequest);

            return tcs.Task;
        }

        private async void Run([NotNull] InnerRequest innerRequest)
        {
            lock (_queue)
            {
                _queue.Enqueue(innerRequest);

                // A loop is already running and will dequeue this request later, so this call
                // returns at once.
                if (_current != null)
                {
                    return;
                }

                _current = _queue.Dequeue();
            }

            while (true)
            {
                try
                {
                    // The lambda reads _current when it runs, and the callback's task is
                    // unwrapped, so r is the callback's own result.
                    var r = await _factory.StartNew(() => { return _executeCallback(_current.Item1); }).Unwrap();

                    _current.Item2.SetResult(r);
                }
                catch (System.Exception ex)
                {
                    // A failing item faults only its own task; the loop goes on to the next item.
                    _current.Item2.SetException(ex);
                }

                lock (_queue)
                {
                    // Dequeuing and clearing _current happen under the same lock that Run takes,
                    // so an item enqueued concurrently is never left behind without a running
                    // loop.
                    if (_queue.Count > 0)
                    {
                        _current = _queue.Dequeue();
                    }
                    else
                    {
                        _current = null;
                        break;
                    }
                }
            }
        }

        private class InnerRequest : Tuple<T, TaskCompletionSource<TV>>
        {
            public InnerRequest([NotNull] T item, [NotNull] TaskCompletionSource<TV> completionSource)
                : base(item, completionSource)
            {
            }
        }
    }
}
