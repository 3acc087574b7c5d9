namespace BrariVan.Common
{
    using System;
    using System.Threading;
    using Finalization;
    using ThreadDispatchers;
    using GarlaTro.Contracts;

    /// <summary>
    /// Base disposable notification model support.
    /// </summary>
    public class DisposableNotificationModel : NotificationModel, IDisposableNotificationModel
    {
        /// <summary>
        /// The default dispatcher.
        /// </summary>
        private static readonly PublisherThreadDispatcher DefaultDispatcher = new PublisherThreadDispatcher();

        /// <summary>
        /// Holds token for cancellation.
        /// </summary>
        private readonly CancellationTokenSource _tokenSource = new CancellationTokenSource();

        /// <summary>
        /// Holds the finalization monitor instance.
        /// </summary>
        private IFinalizationMonitor _finalizationMonitor = Finalization.FinalizationMonitor.Current;

        /// <summary>
        /// Holds whether this instance has already been disposed or not.
        /// </summary>
        private volatile bool _isDisposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="DisposableNotificationModel" /> class.
        /// </summary>
        // ReSharper disable once EmptyConstructor
        public DisposableNotificationModel()
        {
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="DisposableNotificationModel"/> class.
        /// </summary>
        ~DisposableNotificationModel()
        {
            // The finalizer passes false, so only the disposed flag is set. Anchors, the token
            // source and the monitor are left untouched because they may already have been
            // finalized.
            Dispose(false);
        }

        /// <summary>
        /// Gets or sets the FinalizationMonitor instance.
        /// </summary>
        public IFinalizationMonitor FinalizationMonitor
        {
            get
            {
                return _finalizationMonitor;
            }

            set
            {
                // Defaults to FinalizationMonitor.Current, taken when the instance is created.
                // Setting it to null turns off the registration in Dispose.
                _finalizationMonitor = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is disposed.
        /// </summary>
        protected bool IsDisposed
        {
            get
            {
                return _isDisposed;
            }

            set
            {
                // The backing field is volatile, so InvokeSafe on other threads sees a flag that
                // Dispose has set.
                _isDisposed = value;
            }
        }

        /// <summary>
        /// Gets the token which identitifes that another thread has been requested to cease activity.
        /// </summary>
        protected CancellationToken Token
        {
            get
            {
                return _tokenSource.Token;
            }
        }

        /// <summary>
        /// Disposes the instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Called after cleanup, so a disposed instance does not also run its finalizer.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes of the object.
        /// </summary>
        /// <param name="isDisposing">Identifies whether this is a disposal process.</param>
        protected virtual void Dispose(bool isDisposing)
        {
            if (IsDisposed)
            {
                return;
            }

            // Set before cleanup, so safe actions, dispatchers and timers stop running while
            // cleanup is in progress, and a nested Dispose returns at once.
            IsDisposed = true;

            // The finalizer path ends here.
            if (!isDisposing)
            {
                return;
            }

            try
            {
                // Anchors are released first, then the token is cancelled and its source disposed.
                // Reading Token after this point throws ObjectDisposedException.
                ClearAnchors();
                _tokenSource.Cancel();
                _tokenSource.Dispose();

                // Registration happens only after cleanup and only when a monitor is set.
                if (FinalizationMonitor != null)
                {
                    FinalizationMonitor.Register("DisposableNotificationModel.Disposing", this);
                }
            }
            catch (Exception ex)
            {
                // Cleanup failures go to the "SuppressedPolicy". The flag is already set, so a
                // later call does not retry a failed Dispose.
                ex.HandleOrRethrow("SuppressedPolicy");
            }
        }

        /// <summary>
        /// Triggers consistency check.
        /// </summary>
        protected override void CheckConsistency()
        {
            base.CheckConsistency();
        }

        /// <summary>
        /// Gets the safe action for the specified action.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <returns>The safe action for the specified action.</returns>
        protected Action GetSafeAction(Action action)
        {
            // The disposed flag is read when the action runs, not when it is wrapped. An action
            // queued before Dispose is therefore dropped if it runs afterwards.
            return () => InvokeSafe(action);
        }

        /// <summary>
        /// Invokes the safe.
        /// </summary>
        /// <param name="action">The action.</param>
        protected void InvokeSafe(Action action)
        {
            // Once the model is disposed, the action is skipped without any error.
            if (!IsDisposed)
            {
                action();
            }
        }

        /// <summary>
        /// Gets the safe dispatcher for the specified <paramref name="dispatcher"/>.
        /// </summary>
        /// <param name="dispatcher">The dispatcher.</param>
        /// <returns>The dispatcher which does not dispatch the request when disposed</returns>
        protected IDispatcherFacade GetSafeDispatcher(IDispatcherFacade dispatcher)
        {
            Guard.ArgumentIsNotNull(dispatcher, "dispatcher");

            // Each call creates a new wrapper that refers to this model, so the model stays
            // reachable while the dispatcher holds the wrapper.
            return new DispatcherWrapper(dispatcher, this);
        }

        /// <summary>
        /// Gets the safe dispatcher.
        /// </summary>
        /// <returns>
        /// The dispatcher which does not dispatch the request when disposed.
        /// </returns>
        protected IDispatcherFacade GetSafeDispatcher()
        {
            // All instances share the single static PublisherThreadDispatcher.
            return new DispatcherWrapper(DefaultDispatcher, this);
        }

        /// <summary>
        /// Clears the anchors.
        /// </summary>
        protected void ClearAnchors()
        {
            while (true)
            {
                IDisposable[] disposables;
                // _tokenSource serves as the lock for Anchors. The list is copied and cleared
                // under the lock but disposed outside it, so a Dispose that adds new anchors does
                // not change the array being iterated.
                lock (_tokenSource)
                {
                    disposables = new IDisposable[Anchors.Count];
                    Anchors.CopyTo(disposables, 0);
                    Anchors.Clear();
                }

                foreach (var disposable in disposables)
                {
                    disposable.Dispose();
                }

                // The loop repeats until a pass leaves Anchors empty. For example, if disposing
                // one anchor adds two more, the second pass disposes those two and the check after
                // it finds none.
                lock (_tokenSource)
                {
                    // Keep disposing other disposables till anchors are empty, since some of the
                    // disposable can create objects that will meanwhile populate the Anchors instance
                    if (Anchors.Count == 0)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// <para>
        /// Provies a wrapper around <see cref="IDispatcherFacade"/> which does not dispatch requests
        /// once indicated disposed.
        /// </para>
        /// </summary>
        private class DispatcherWrapper : IDispatcherFacade
        {
            /// <summary>
            /// The target dispatcher.
            /// </summary>
            private readonly IDispatcherFacade _dispatcher;

            /// <summary>
            /// The disposable status indicator.
            /// </summary>
            private readonly DisposableNotificationModel _disposable;

            /// <summary>
            /// Initializes a new instance of the <see cref="DispatcherWrapper" /> class.
            /// </summary>
            /// <param name="dispatcher">The dispatcher.</param>
            /// <param name="disposable">The disposable.</param>
            public DispatcherWrapper(IDispatcherFacade dispatcher, DisposableNotificationModel disposable)
            {
                Guard.ArgumentIsNotNull(dispatcher, "dispatcher");
                Guard.ArgumentIsNotNull(disposable, "disposable");

                _dispatcher = dispatcher;
                _disposable = disposable;
            }

            /// <summary>
            /// Dispatches the specified action.
            /// </summary>
            /// <param name="action">The action.</param>
            /// <param name="description">The description.</param>
            public void Dispatch(Action action, string description)
            {
                // The action is wrapped when it is dispatched and is checked against the model
                // when it runs.
                _dispatcher.Dispatch(_disposable.GetSafeAction(action), description);
            }

            /// <summary>
            /// <para>Creates a timer which does not fire events when disposed.</para>
            /// </summary>
            /// <param name="description">The description.</param>
            /// <returns>
            /// The disposable timer which does not issue event requests when disposed.
            /// </returns>
            public ITimer CreateTimer(string description)
            {
                return new TimerWrapper(_dispatcher.CreateTimer(description), _disposable);
            }
        }

        /// <summary>
        /// Provides a wrapper around <see cref="ITimer"/> which does not issue dispatch requests once disposed.
        /// </summary>
        private class TimerWrapper : ITimer
        {
            /// <summary>
            /// The target timer.
            /// </summary>
            private readonly ITimer _timer;

            /// <summary>
            /// The disposable indicator.
            /// </summary>
            private readonly DisposableNotificationModel _disposable;

            /// <summary>
            /// Initializes a new instance of the <see cref="TimerWrapper" /> class.
            /// </summary>
            /// <param name="timer">The timer.</param>
            /// <param name="disposable">The disposable.</param>
            public TimerWrapper(ITimer timer, DisposableNotificationModel disposable)
            {
                Guard.ArgumentIsNotNull(timer, "timer");
                Guard.ArgumentIsNotNull(disposable, "disposable");

                _timer = timer;
                _disposable = disposable;

                // The wrapper subscribes to the inner timer. Dispose removes this handler before
                // disposing the inner timer.
                timer.Tick += OnTick;
            }

            /// <summary>
            /// Event raised whenever the timer reaches its interval.
            /// </summary>
            public event EventHandler<EventArgs> Tick;

            /// <summary>
            /// Gets or sets the interval.
            /// </summary>
            public TimeSpan Interval
            {
                get
                {
                    return _timer.Interval;
                }

                set
                {
                    _timer.Interval = value;
                }
            }

            /// <summary>
            /// Gets a value indicating whether this instance is running.
            /// </summary>
            public bool IsRunning
            {
                get
                {
                    return _timer.IsRunning;
                }
            }

            /// <summary>
            /// Sereminates all objects comprising  this instance.
            /// </summary>
            public void Dispose()
            {
                _timer.Tick -= OnTick;
                _timer.Dispose();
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
            /// Called when the timer has reached its defined interval.
            /// </summary>
            /// <param name="sender">The sender.</param>
            /// <param name="e">Event arguments.</param>
            private void OnTick(object sender, EventArgs e)
            {
                // Ticks that arrive after the model is disposed are dropped. The inner timer is
                // not stopped and keeps firing until this wrapper is disposed.
                _disposable.InvokeSafe(() =>
                {
                    if (Tick != null)
                    {
                        Tick(this, e);
                    }
                });
            }
        }
    }
}
