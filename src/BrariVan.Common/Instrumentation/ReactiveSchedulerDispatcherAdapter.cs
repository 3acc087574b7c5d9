/*
 * An Rx IScheduler that runs scheduled work through an IDispatcherFacade. Immediate work is queued
 * with Dispatch. Delayed work goes through a TimedAction on the same dispatcher, whose handler
 * runs the action at most once. Now comes from Rx's default Scheduler clock, and absolute due
 * times become a delay measured against it.
 */
using System;
using System.Reactive.Concurrency;

namespace BrariVan.Common.Instrumentation
{
    internal class ReactiveSchedulerDispatcherAdapter : IScheduler
    {
        public DateTimeOffset Now
        {
            get
            {
                return Scheduler.Now;
            }
        }

        public ReactiveSchedulerDispatcherAdapter(IDispatcherFacade dispatcher)
        {
            Guard.ArgumentIsNotNull(dispatcher, "dispatcher");

            _dispatcher = dispatcher;
        }

        /// <summary>
        /// Monitor is re-entrant. When the dispatcher runs the action inline on this thread,
        /// TryEnter succeeds, disposable becomes Empty, and the caller receives Empty. When the
        /// action runs on another thread while the lock is held, TryEnter fails at once and the
        /// returned SingleAssignmentDisposable receives the action's result.
        /// </summary>
        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
        {
            Guard.ArgumentIsNotNull(action, "action");

            IDisposable disposable = null;
            var subscription = new System.Reactive.Disposables.SingleAssignmentDisposable();
            var lockObj = new object();
            lock(lockObj)
            {
                var dispatchAction = new Action(() =>
                {
                    // Disposing the returned subscription before the dispatcher gets to the action
                    // skips the action.
                    if (subscription.IsDisposed)
                    {
                        return;
                    }

                    // TimeSpan.Zero means this never waits; it only tests whether the lock is free
                    // or already held by this thread.
                    bool lockTaken = System.Threading.Monitor.TryEnter(lockObj, TimeSpan.Zero);

                    try
                    {

                        if (!lockTaken)
                        {
                            subscription.Disposable = action(this, state);
                        }
                        else
                        {
                            subscription.Disposable = action(this, state);
                            disposable = System.Reactive.Disposables.Disposable.Empty;
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            System.Threading.Monitor.Exit(lockObj);
                        }
                    }
                });
                _dispatcher.Dispatch(dispatchAction, "Reactive scheduler task");
            }

            return disposable ?? subscription;
        }

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            Guard.ArgumentIsNotNull(action, "action");

            // A due time in the past gives a negative delay, which Normalize turns into zero, so
            // the work runs at once.
            return Schedule(state, dueTime - this.Now, action);
        }

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            Guard.ArgumentIsNotNull(action, "action");

            // These one-element arrays are shared slots captured by both the handler and the
            // cancel lambda. Clearing actions[0] keeps the action from running twice or running
            // after cancellation.
            var actions = new[] { action };

            if (Scheduler.Normalize(dueTime).Ticks == 0)
            {
                return Schedule(state, action);
            }

            var disposable = new System.Reactive.Disposables.MultipleAssignmentDisposable();

            var timer = new ITimedAction[1];

            var handler = new Action(() =>
            {
                // The handler releases the timer before running the action. A cancel that arrives
                // after this finds both slots empty.
                DisposeTimedAction(timer);

                var nonnullAction = actions[0];
                actions[0] = null;
                if(nonnullAction != null)
                {
                    disposable.Disposable = nonnullAction(this, state);
                }
            });

            timer[0] = new TimedAction();
            // The label names the BrariVan method that scheduled the work, as found by
            // GetDispatchingMethod.
            timer[0].Initialize(dueTime, null, handler, null, _dispatcher, $"Reactive scheduler action dispathed from {InstrumentationContext.GetDispatchingMethod()}");
            timer[0].Start();

            // Before the handler runs, disposing the result cancels the timer. After the handler
            // has run, the slot holds the action's own disposable instead, and disposing ends
            // that.
            disposable.Disposable = System.Reactive.Disposables.Disposable.Create(() =>
            {
                actions[0] = null;
                DisposeTimedAction(timer);
            });

            return disposable;
        }

        /// <summary>
        /// The slot is cleared before Dispose, so a second call through either path finds null and
        /// does nothing.
        /// </summary>
        private static void DisposeTimedAction(System.Collections.Generic.IList<ITimedAction> timer)
        {
            var localRef = timer[0];
            timer[0] = null;
            if (localRef != null)
            {
                localRef.Dispose();
            }
        }

        readonly IDispatcherFacade _dispatcher;
    }
}
