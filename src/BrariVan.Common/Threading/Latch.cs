using System.Threading;

namespace BrariVan.Common.Threading {
    /// <summary>
    /// Low lock-side implementation of latch
    /// </summary>
    public sealed class Latch {
        /// <summary>
        /// 0 means open and 1 means entered. Nothing in this class sets it back to 0, so after the
        /// first successful TryEnter it stays closed.
        /// </summary>
        private int _isEntered;
        /// <summary>
        /// Checks whether this <see cref="Latch"/> is open."/>
        /// </summary>
        public bool IsOpen => Interlocked.CompareExchange(ref _isEntered, -1, -1) == 0;

        /// <summary>
        /// Checks whether this <see cref="Latch"/> is closed."/>
        /// </summary>
        public bool IsClosed => Interlocked.CompareExchange(ref _isEntered, -1, -1) == 1;

        /// <summary>
        /// Tries to enter.
        /// </summary>
        public bool TryEnter() {
            // Only the first caller gets true; every later call, from any thread, gets false.
            return Interlocked.CompareExchange(ref _isEntered, 1, 0) == 0;
        }
    }
}
