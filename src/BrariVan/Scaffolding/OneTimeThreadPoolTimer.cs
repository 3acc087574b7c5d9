/*
 * Runs a single-shot countdown on a thread-pool Timer and raises Tick once each time Start is
 * called. The timer is created disarmed, and Start arms it with the interval as due time.
 * TimerTick clears the running flag before raising Tick. Every state change locks on _timer, and
 * once disposed, Start, Stop, the Interval setter and the callback all return early.
 */
namespace BrariVan.Scaffolding
{
    using System;
    using System.Threading;

    using BrariVan.Common;

    /// <summary>
    /// A timer that only invokes the <see cref="Tick"/> event once
    /// </summary>
    public sealed class OneTimeThreadPoolTimer : ITimer
    {
        private readonly Timer _timer;
        private TimeSpan _interval;
        private bool _running;
        private bool _disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="OneTimeThreadPoolTimer"/> class.
        /// </summary>
        /// <param name="interval">
        /// The interval.
        /// </param>
        public OneTimeThreadPoolTimer(TimeSpan interval)
        {
            // Rejects zero and negative values, so TimeSpan.Zero throws here; the setter applies
            // the same rule.
            Guard.ArgumentSatisfies(interval > TimeSpan.Zero, "interval", "Timer interval should be greater than zero");

            _interval = interval;
            // Due time and period are both Timeout.Infinite, so the callback cannot run until
            // Start arms it.
            _timer = new Timer(TimerTick, null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <inheritdoc />
        public event EventHandler<EventArgs> Tick;

        /// <inheritdoc />
        public TimeSpan Interval
        {
            get
            {
                return _interval;
            }

            set
            {
                Guard.ArgumentSatisfies(value > TimeSpan.Zero, "Interval", "Timer interval should be greater than zero");

                lock (_timer)
                {
                    if (_disposed)
                    {
                        return;
                    }

                    _interval = value;

                    // A pending tick is cancelled, not rescheduled: after changing Interval while
                    // running, the caller must call Start again to wait for the new interval.
                    if (IsRunning)
                    {
                        _timer.Change(Timeout.Infinite, Timeout.Infinite);
                        _running = false;
                    }
                }
            }
        }

        /// <inheritdoc />
        public bool IsRunning
        {
            get
            {
                return _running;
            }
        }

        /// <inheritdoc />
        public void Start()
        {
            lock (_timer)
            {
                if (_disposed)
                {
                    return;
                }

                // The interval is truncated to whole milliseconds, so 1.9 ms becomes 1 ms, and the
                // period is infinite, so one tick fires. Calling Start again before that tick
                // restarts the countdown from now.
                _timer.Change((int)Interval.TotalMilliseconds, Timeout.Infinite);
                _running = true;
            }
        }

        /// <inheritdoc />
        public void Stop()
        {
            lock (_timer)
            {
                if (_disposed)
                {
                    return;
                }

                _timer.Change(Timeout.Infinite, Timeout.Infinite);
                _running = false;
            }
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            lock (_timer)
            {
                if (_disposed)
                {
                    return;
                }

                // Set under the lock, so a callback already queued by the thread pool sees it and
                // returns without raising Tick.
                _disposed = true;

                if (_timer == null)
                {
                    return;
                }

                _timer.Dispose();
                _running = false;
            }
        }

        private void TimerTick(object state)
        {
            // Only the disposed check and the running flag are locked. The handler runs outside
            // the lock, so a slow subscriber cannot block Start, Stop or Dispose.
            lock (_timer)
            {
                if (_disposed)
                {
                    return;
                }

                // Cleared before Tick is raised, so a handler sees IsRunning as false and can call
                // Start to arm the next single tick.
                _running = false;
            }

            EventHandler<EventArgs> eventHandler = Tick;

            if (eventHandler != null)
            {
                eventHandler(this, EventArgs.Empty);
            }
        }
    }
}
