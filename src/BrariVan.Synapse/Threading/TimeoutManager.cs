/*
 * Runs a callback once after a timeout unless the returned handle is disposed first. Each
 * StartWatch registers a Watch in a shared set under a lock and then arms a one-shot timer.
 * Whichever of the timer, the handle's Dispose or the manager's Dispose first removes the watch
 * from that set is the only one that acts. Disposing the manager marks it disposed, so later
 * StartWatch calls throw, and then cancels every watch still registered.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace BrariVan.Synapse.Threading
{
    /// <summary>
    /// One timer per watch; disposing a watch cancels it, disposing the manager cancels every watch still pending.
    /// </summary>
    public sealed class TimeoutManager : ITimeoutManager
    {
        private readonly HashSet<Watch> _watches = new HashSet<Watch>();
        private bool _disposed;

        public IDisposable StartWatch<T>(TimeSpan timeout, Action<T> onTimeout, T state)
        {
            // Registered before its timer starts, so a timer that fires early already finds the
            // watch in the set.
            var watch = new Watch(this);
            lock (_watches)
            {
                if (_disposed)
                {
                    throw new ObjectDisposedException(nameof(TimeoutManager));
                }

                _watches.Add(watch);
            }

            // Armed outside the lock; the callback runs on a thread-pool thread with the captured
            // state.
            watch.Start(timeout, () => onTimeout(state));
            return watch;
        }

        public void Dispose()
        {
            Watch[] watches;
            lock (_watches)
            {
                _disposed = true;
                // Copied under the lock and disposed outside it, because each Watch.Dispose
                // removes itself from _watches, which would change the set while it was being
                // enumerated.
                watches = new Watch[_watches.Count];
                _watches.CopyTo(watches);
            }

            foreach (var watch in watches)
            {
                watch.Dispose();
            }
        }

        /// <summary>
        /// Returns true only to the first caller for a given watch; this is the single point that
        /// decides between timeout and cancellation.
        /// </summary>
        private bool Remove(Watch watch)
        {
            lock (_watches)
            {
                return _watches.Remove(watch);
            }
        }

        private sealed class Watch : IDisposable
        {
            private readonly TimeoutManager _owner;
            private Timer _timer;

            public Watch(TimeoutManager owner)
            {
                _owner = owner;
            }

            public void Start(TimeSpan timeout, Action onTimeout)
            {
                // The infinite period makes the timer fire once.
                _timer = new Timer(_ =>
                {
                    // Only the first of the timeout and Dispose wins.
                    if (_owner.Remove(this))
                    {
                        _timer.Dispose();
                        onTimeout();
                    }
                }, null, timeout, Timeout.InfiniteTimeSpan);
            }

            public void Dispose()
            {
                if (_owner.Remove(this))
                {
                    _timer?.Dispose();
                }
            }
        }
    }
}
