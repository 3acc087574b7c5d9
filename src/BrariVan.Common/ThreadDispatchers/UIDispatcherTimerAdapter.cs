using System;
using System.Windows.Threading;

namespace BrariVan.Common.ThreadDispatchers
{
    /// <summary>
    /// Wraps the WPF DispatcherTimer for being used by view models.
    /// </summary>
    internal class UIDispatcherTimerAdapter : ITimer
    {
        private readonly DispatcherTimer _timer;
        private volatile Boolean _disposed;

        /// <summary>
        /// Initialize the timer with the specified dispatcher priority and dispatcher type.
        /// </summary>
        /// <param name="dispatcherPriority">dispatcher priority</param>
        /// <param name="dispatcher">dispatcher to invoke tick in</param>
        public UIDispatcherTimerAdapter(DispatcherPriority dispatcherPriority, Dispatcher dispatcher)
        {
            // Ticks run on the given dispatcher's thread at the given priority.
            _timer = new DispatcherTimer(dispatcherPriority, dispatcher);
            _timer.Tick += TimerTick;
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
            get { return _timer.Interval; }
            // Unlike the background adapter, there is no positivity check here. The value goes
            // straight to DispatcherTimer.
            set { _timer.Interval = value; }
        }

        /// <summary>
        /// Gets or sets a value whether the DispatcherTimer is running.
        /// </summary>
        public Boolean IsRunning
        {
            get { return _timer.IsEnabled; }
        }

        /// <summary>
        /// Starts the timer.
        /// </summary>
        public void Start()
        {
            _timer.Start();
        }

        /// <summary>
        /// Stops the timer.
        /// </summary>
        public void Stop()
        {
            _timer.Stop();
        }
        
        /// <summary>
        /// Disposes the timer.
        /// </summary>
        public void Dispose()
        {
            // DispatcherTimer is not IDisposable. Stopping it and unhooking the handler is all the
            // release there is, and no Tick is raised after this.
            if (_disposed) { return; }
            _disposed = true;
            if (_timer == null) { return; }
            _timer.Stop();
            _timer.Tick -= TimerTick;
        }

        private void TimerTick(Object sender, EventArgs e)
        {
            // The DispatcherTimer's event args are passed through, but the sender is this adapter.
            Tick.Raise(this, e);
        }
    }
}
