using System;
using System.Threading;

namespace BrariVan.Common.ThreadDispatchers
{
    /// <summary>
    /// The base timer adapter that raises its Tick event in background thread.
    /// </summary>
    internal abstract class BaseBackgroundThreadDispatcherTimerAdapter : ITimer
    {
        /// <summary>
        /// System.Threading.Timer calls back on pool threads. If a handler runs longer than the
        /// interval, ticks can overlap.
        /// </summary>
        private readonly Timer _timer;
        private readonly Object _lockObject = new Object();
        private Boolean _running;
        private TimeSpan _interval;
        private Boolean _disposed;

        /// <summary>
        /// Creates the instance of the adapter.
        /// </summary>
        protected BaseBackgroundThreadDispatcherTimerAdapter()
        {
            // keep it disabled until start is called
            _timer = new Timer(TimerTick, null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Occurs when the Interval has elapsed and the Timer is enabled.
        /// </summary>
        public event EventHandler<EventArgs> Tick;

        /// <summary>
        /// Gets or sets the time, in milliseconds, between Tick events.
        /// </summary>
        public TimeSpan Interval
        {
            get
            {
                return _interval;
            }
            set
            {
                // Zero and negative intervals are rejected before the lock is taken.
                Guard.IsTrue(value > TimeSpan.Zero);
                lock (_lockObject)
                {
                    if (_disposed)
                    {
                        return;
                    }
                    _interval = value;

                    // A running timer restarts with the new value as both due time and period. A
                    // stopped timer only stores the value for Start.
                    if (IsRunning) { _timer.Change(_interval, _interval); }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value whether the Timer is running.
        /// </summary>
        public Boolean IsRunning
        {
            get
            {
                return _running;
            }
        }

        /// <summary>
        /// Starts the timer.
        /// </summary>
        public void Start()
        {
            // Start, Stop, Interval and Dispose share one lock, so Change is never called after
            // the timer has been disposed.
            lock (_lockObject)
            {
                if (_disposed)
                {
                    return;
                }
                Guard.EnsureNotDisposed(_disposed, GetType());
                // If Interval was never set, both values are TimeSpan.Zero. The callback then
                // fires once at once and never repeats.
                _timer.Change(Interval, Interval);
                _running = true;
            }
        }

        /// <summary>
        /// Stops the timer.
        /// </summary>
        public void Stop()
        {
            lock (_lockObject)
            {
                if (_disposed)
                {
                    return;
                }
                _timer.Change(Timeout.Infinite, Timeout.Infinite);
                _running = false;
            }
        }

        /// <summary>
        /// Disposes the timer.
        /// </summary>
        public void Dispose()
        {
            lock (_lockObject)
            {
                // Repeated calls do nothing.
                if (_disposed) { return; }
                _disposed = true;
                if (_timer == null) { return; }
                _timer.Dispose();
            }
        }

        /// <summary>
        /// Raises <see cref="Tick"/> event.
        /// </summary>
        /// <param name="state">
        /// The timer thread sends null as the state parameter when notifying a new timer event.
        /// </param>
        protected virtual void TimerTick(Object state)
        {
            // Only the disposed check is under the lock. Tick is raised outside it, so handlers
            // can call Start, Stop or Dispose without deadlocking.
            lock (_lockObject)
            {
                if (_disposed)
                {
                    return;
                }
            }

            // A thread's Name can be set only once, so a pool thread that already has a name is
            // left alone.
            if (String.IsNullOrEmpty(Thread.CurrentThread.Name)) {
                Thread.CurrentThread.Name = "Autobahn background";
            }

            Tick.Raise(this);
        }
    }
}
