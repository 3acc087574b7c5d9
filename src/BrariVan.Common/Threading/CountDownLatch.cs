using System;
using System.Threading;

namespace BrariVan.Common.Threading {
    /// <summary>
    /// Closed while any entry handle is still undisposed; it opens again when the count returns to
    /// zero.
    /// </summary>
    public sealed class CountDownLatch {
        private int _counter;

        /// <summary>
        /// Checks whether this <see cref="CountDownLatch"/> is closed."/>
        /// </summary>
        public bool IsClosed => Interlocked.CompareExchange(ref _counter, -1, -1) != 0;

        /// <summary>
        /// Checks whether this <see cref="CountDownLatch"/> is open."/>
        /// </summary>
        public bool IsOpen => Interlocked.CompareExchange(ref _counter, -1, -1) == 0;

        /// <summary>
        /// Returns count of entry states
        /// </summary>
        public int Count => Interlocked.CompareExchange(ref _counter, 0, 0);

        /// <summary>
        /// Enter into count-down-latch
        /// </summary>
        public IDisposable Enter() {
            // Every Enter must be paired with disposing the returned handle, or the latch stays
            // closed.
            Interlocked.Increment(ref _counter);
            return new CountDownLatchDisposable(this);
        }

        private class CountDownLatchDisposable : IDisposable {
            private CountDownLatch _owner;

            public CountDownLatchDisposable(CountDownLatch owner) {
                _owner = owner;
            }

            public void Dispose() {
                
                // Clears the owner atomically, so disposing the same handle more than once, even
                // from several threads, decrements the count only once.
                var localOwner = Interlocked.Exchange(ref _owner, null);
                if (localOwner != null)
                {
                    Interlocked.Decrement(ref localOwner._counter);
                }
            }
        }
    }
}
