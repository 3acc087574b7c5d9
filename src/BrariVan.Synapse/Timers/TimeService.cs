/*
 * Supplies the current UTC time and periodic callbacks that never run concurrently with
 * themselves. The timer fires once, runs the callback, and only then is re-armed for another
 * period. The gap is therefore measured from the end of one call to the start of the next. With a
 * 10000 ms period and a callback that takes 3000 ms, calls start 13000 ms apart.
 */
using System;
using System.Threading;

namespace BrariVan.Synapse.Timers
{
    public sealed class TimeService : ITimeService
    {
        public DateTimeOffset UtcNow
        {
            get { return DateTimeOffset.UtcNow; }
        }

        public IDisposable StartNonOverlappingTimer(Action callback, long dueTimeMs, long periodMs)
        {
            return new NonOverlappingTimer(callback, dueTimeMs, periodMs);
        }

        /// <summary>
        /// A one-shot timer re-armed after each call, so calls cannot overlap.
        /// </summary>
        private sealed class NonOverlappingTimer : IDisposable
        {
            private readonly object _sync = new object();
            private readonly Action _callback;
            private readonly long _periodMs;
            private readonly Timer _timer;
            private bool _disposed;

            public NonOverlappingTimer(Action callback, long dueTimeMs, long periodMs)
            {
                _callback = callback;
                _periodMs = periodMs;
                _timer = new Timer(OnTick, null, dueTimeMs, Timeout.Infinite);
            }

            private void OnTick(object state)
            {
                try
                {
                    _callback();
                }
                finally
                {
                    // Re-arming and Dispose share _sync and the _disposed flag, so the timer is
                    // never changed after it has been disposed. Being in finally, the re-arm also
                    // happens when the callback throws.
                    lock (_sync)
                    {
                        if (!_disposed)
                        {
                            _timer.Change(_periodMs, Timeout.Infinite);
                        }
                    }
                }
            }

            public void Dispose()
            {
                lock (_sync)
                {
                    _disposed = true;
                    _timer.Dispose();
                }
            }
        }
    }
}
