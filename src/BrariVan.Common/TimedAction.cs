/*
 * Runs a one-shot timed action on a dispatcher timer. Start starts the timer and calls the start
 * callback, and a Start while it runs calls the restart callback instead. The first tick calls
 * Stop, which stops the timer and calls the end callback. Initialize must come before Start,
 * because it creates the timer; Interrupt stops without the end callback, and disposal releases
 * the timer and drops every callback.
 */
using System;

namespace BrariVan.Common
{
    public class TimedAction : ITimedAction, IDisposable
    {
        private Action _start;
        private Action _end;
        private Action _restart;

        private ITimer _timer;

        /// <summary>
        /// On the finalizer path the timer is left alone, but the callbacks are still cleared and
        /// the object is marked disposed.
        /// </summary>
        ~TimedAction()
        {
            Dispose(false);
        }

        public bool IsActive
        {
            get
            {
                ITimer timer = _timer;
                Guard.IsNotNull(timer, null);
                return timer.IsRunning;
            }
        }

        private bool IsDisposed { get; set; }

        public void Initialize(TimeSpan interval, Action start, Action end, Action restart, IDispatcherFacade dispatcher, string description = null)
        {
            _start = start;
            _end = end;
            _restart = restart;

            _timer = dispatcher.CreateTimer(description ?? "TimedAction.Tick");
            _timer.Interval = interval;
        }

        public void Start()
        {
            Guard.EnsureNotDisposed(IsDisposed, GetType());

            ITimer timer = _timer;
            Guard.IsNotNull(timer, null);
            if (!timer.IsRunning)
            {
                // The handler is attached only while the timer is idle, and Interrupt detaches it,
                // so a Start after Interrupt does not add a second Tick handler.
                timer.Tick += TimerTick;
                timer.Start();
                if (_start != null)
                {
                    _start();
                }
            }
            else
            {
                // The timer is not restarted here, so its running interval continues; only the
                // restart callback runs.
                if (_restart != null)
                {
                    _restart();
                }
            }
        }

        public void Stop()
        {
            Interrupt();
            if (_end != null)
            {
                _end();
            }
        }

        /// <summary>
        /// Unlike Stop, this never calls the end callback, and it returns quietly when there is no
        /// timer yet or after disposal.
        /// </summary>
        public void Interrupt()
        {
            ITimer timer = _timer;
            if (timer == null) return;

            timer.Tick -= TimerTick;
            if (timer.IsRunning)
            {
                timer.Stop();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            try
            {
                if (!IsDisposed)
                {
                    if (isDisposing)
                    {
                        ITimer timer = _timer;
                        if (timer != null)
                        {
                            Interrupt();
                            timer.Dispose();
                            _timer = null;
                        }
                    }
                }
            }
            finally
            {
                // Runs even if interrupting or disposing the timer throws, so the callbacks are
                // released and the object is marked disposed in every case.
                _start = null;
                _end = null;
                _restart = null;

                IsDisposed = true;
            }
        }

        private void TimerTick(object sender, EventArgs e)
        {
            // Ticks that arrive after disposal are ignored; otherwise the first tick ends the
            // action through Stop.
            if (IsDisposed) return;

            Stop();
        }
    }
}
