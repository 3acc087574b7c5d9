/*
 * Watches registered objects through weak references and reports the ones still alive after their
 * allowed lifetime. Register records a deadline, the registration business time plus the
 * finalization period. On each timer tick Check forces a full collection, drops entries whose
 * target is gone and passes overdue live ones to ReportAboutNotFinilizedItems. That method logs
 * each one once and publishes them together as a NotFinilizedItemsEvent. The constructor also
 * publishes a WMI-facing helper to the instrumentation manager, starts the timer and makes itself
 * Current; Dispose revokes the helper, empties the list and stops the timer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using BrariVan.Common.Instrumentation;
using BrariVan.Common.Properties;
using Common.Logging;

namespace BrariVan.Common.Finalization
{
    class FinalizationMonitor : IFinalizationMonitor, IManagedFinalizationMonitor, IDisposable
    {
        private static readonly object InstanceSync = new object();

        private static readonly ILog Logger = LogManager.GetLogger("BrariVan.Common");

        private static volatile FinalizationMonitor instance;

        private readonly IClock _clock;
        private readonly IEventAggregator _eventAggregator;
        private readonly IInstrumentationManager _instrumentationManager;

        /// <summary>
        /// The list itself is the lock object for every read and change made through the members
        /// that lock it.
        /// </summary>
        private readonly List<TragetInfo> _targets = new List<TragetInfo>();

        private readonly IFactory<IWeakReference<object>> _weakReferenceProvider;
        private readonly TimeSpan _finalizationPeriod;

        private readonly WmiFinalizationMonitor _wmiFinalizationMonitor;
        private readonly ITimer _timer;

        /// <summary>
        /// Makes a nested call to Check return at once while an earlier call is still running.
        /// </summary>
        private bool _processing;

        public FinalizationMonitor(
            IFactory<IWeakReference<object>> weakReferenceProvider,
            IDispatcherFacade dispather,
            IClock clock,
            IEventAggregator eventAggregator,
            IInstrumentationManager instrumentationManager,
            TimeSpan checkPeriod,
            TimeSpan finalizationPeriod)
        {
            Guard.ArgumentIsNotNull(weakReferenceProvider, nameof(weakReferenceProvider));
            Guard.ArgumentIsNotNull(dispather, nameof(dispather));
            Guard.ArgumentIsNotNull(clock, nameof(clock));
            Guard.ArgumentIsNotNull(eventAggregator, nameof(eventAggregator));
            Guard.ArgumentIsNotNull(instrumentationManager, nameof(instrumentationManager));

            _weakReferenceProvider = weakReferenceProvider;
            _finalizationPeriod = finalizationPeriod;

            _clock = clock;
            _eventAggregator = eventAggregator;
            _instrumentationManager = instrumentationManager;

            _wmiFinalizationMonitor = new WmiFinalizationMonitor();
            // The helper is initialized with this monitor before it is published, so it is ready
            // when instrumentation first sees it.
            _wmiFinalizationMonitor.Initialize(this);

            _instrumentationManager.Publish(_wmiFinalizationMonitor);

            // The timer comes from the supplied dispatcher, so its ticks are raised through that
            // dispatcher.
            _timer = dispather.CreateTimer($"{nameof(FinalizationMonitor)}.Check");

            _timer.Interval = checkPeriod;
            _timer.Tick += TimerTick;

            _timer.Start();

            // Set last, after the timer is running; each newly constructed monitor replaces the
            // previous Current.
            SetCurrent(this);
        }

        ~FinalizationMonitor()
        {
            // From the finalizer only IsDisposed is set; the timer and instrumentation objects are
            // left alone because they may already have been finalized.
            Dispose(false);
        }

        public static IFinalizationMonitor Current => instance;

        internal int TargetsCount
        {
            get
            {
                lock (_targets)
                {
                    return _targets.Count;
                }
            }
        }

        private bool IsDisposed { get; set; }

        /// <summary>
        /// Example: registered at 10:00 with a five-minute period, the deadline is 10:05, and a
        /// check at 10:06 that still finds the target alive reports it. Registering the same object
        /// twice adds two separate entries.
        /// </summary>
        public void Register(string description, object target)
        {
            lock (_targets)
            {
                _targets.Add(
                    new TragetInfo(
                        _weakReferenceProvider.Create(),
                        _clock,
                        _clock.CurrentBusinessTime.Add(_finalizationPeriod),
                        description,
                        target));
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        void IManagedFinalizationMonitor.SetCheckPeriod(TimeSpan checkPeriod)
        {
            // Takes effect on the already running timer.
            _timer.Interval = checkPeriod;
        }

        void IManagedFinalizationMonitor.Check()
        {
            if (_processing)
            {
                return;
            }

            _processing = true;

            try
            {
                // The forced collection and the wait for pending finalizers make unreachable
                // targets dead before IsAlive is read; without them garbage not yet collected
                // would be counted as overdue.
                GC.Collect();

                GC.WaitForPendingFinalizers();

                var result = new List<TragetInfo>();

                lock (_targets)
                {
                    // Entries are removed inside this loop, so it walks a snapshot rather than the
                    // live list.
                    foreach (var targetInfo in _targets.ToArray())
                    {
                        var isFinalized = targetInfo.IsFinalized;

                        // Null means the target is alive but its deadline has not passed; the
                        // entry is kept and not reported.
                        if (isFinalized == null)
                        {
                            continue;
                        }

                        // Collected targets leave the list; overdue live ones stay in it and are
                        // checked again on every tick, while their Reported flag keeps them from
                        // being logged twice.
                        if (isFinalized == true)
                        {
                            _targets.Remove(targetInfo);
                        }
                        else
                        {
                            result.Add(targetInfo);
                        }
                    }
                }

                if (result.Count > 0)
                {
                    // Logging and publishing run after the lock is released.
                    ReportAboutNotFinilizedItems(result);
                }
            }
            finally
            {
                _processing = false;
            }
        }

        protected virtual void Dispose(bool isDisposing)
        {
            try
            {
                // IsDisposed guards repeat calls, and the finally block marks the monitor disposed
                // even when revoking or stopping the timer throws.
                if (!IsDisposed)
                {
                    if (isDisposing)
                    {
                        _instrumentationManager.Revoke(_wmiFinalizationMonitor);

                        _targets?.Clear();

                        if (_timer != null)
                        {
                            // The handler is removed before stopping so the timer no longer
                            // reaches this monitor.
                            _timer.Tick -= TimerTick;
                            _timer.Stop();
                            _timer.Dispose();
                        }
                    }
                }
            }
            finally
            {
                IsDisposed = true;
            }
        }

        private static void SetCurrent(FinalizationMonitor instance)
        {
            lock (InstanceSync)
            {
                FinalizationMonitor.instance = instance;
            }
        }

        /// <summary>
        /// The Conditional attribute removes every call to this method from builds without DEBUG;
        /// the query groups targets by type name into strings such as "Foo(3)".
        /// </summary>
        [Conditional("DEBUG")]
        private static void LogFailure(Dictionary<object, string> objects)
        {
            objects.Keys.Select(target => new { target, name = target.GetType().Name })
                .GroupBy(a => a.name, a => a.target)
                .Select(typeInfo => $"{typeInfo.Key}({typeInfo.Count()})")
                .ToArray();
        }

        private void TimerTick(object sender, EventArgs e)
        {
            ((IManagedFinalizationMonitor)this).Check();
        }

        private void ReportAboutNotFinilizedItems(IEnumerable<TragetInfo> notFinilizedItems)
        {
            var reportData = new Dictionary<object, string>();

            foreach (var targetInfo in notFinilizedItems)
            {
                // Each overdue entry is logged and published at most once for its whole life in
                // the list.
                if (targetInfo.Reported)
                {
                    continue;
                }

                var target = targetInfo.Target;

                // The target may have been collected between Check and this point; such entries
                // are skipped and left unmarked.
                if (target == null)
                {
                    continue;
                }

                targetInfo.Reported = true;

                Logger.ErrorFormat(Messages.ObjectFinalizationFailedLogMessage, targetInfo.Description, target);

                // Keyed by the object itself, so two overdue entries for the same target yield one
                // item carrying the last description.
                reportData[target] = targetInfo.Description;
            }

            if (reportData.Count > 0)
            {
                // The aggregator creates this event on first use with the dispatchers it holds.
                _eventAggregator
                    .GetEvent<CompositePresentationEvent<NotFinilizedItemsEvent>>()
                    .Publish(new NotFinilizedItemsEvent(reportData));
            }
        }


        /// <summary>
        /// One registration: a weak reference to the target, its deadline, the description and
        /// whether it has been reported.
        /// </summary>
        private class TragetInfo
        {
            private readonly IClock _clock;
            private readonly UtcTime _finalizationTime;
            private readonly IWeakReference<object> _weakReference;

            public TragetInfo(IWeakReference<object> weakReference, IClock clock, UtcTime finalizationTime, string description, object target)
            {
                Guard.ArgumentIsNotNull(weakReference, nameof(weakReference));
                Guard.ArgumentIsNotNull(clock, nameof(clock));
                Guard.ArgumentIsNotNull(description, nameof(description));
                Guard.ArgumentIsNotNull(target, nameof(target));

                _clock = clock;

                _finalizationTime = finalizationTime;

                Description = description;

                _weakReference = weakReference;

                // Only the weak reference holds the target, so registering does not keep the
                // object alive.
                _weakReference.Initialize(target);
            }

            public string Description { get; private set; }

            /// <summary>
            /// Three states: true once the target is collected, null while alive up to the
            /// deadline, false when alive after it. With a deadline of 10:05, a check at 10:05
            /// gives null (the comparison is inclusive) and one at 10:05:01 gives false.
            /// </summary>
            public bool? IsFinalized
            {
                get
                {
                    if (!_weakReference.IsAlive)
                    {
                        return true;
                    }

                    return _clock.CurrentBusinessTime <= _finalizationTime ? null : false;
                }
            }

            public bool Reported { get; set; }

            /// <summary>
            /// Null once the target has been collected.
            /// </summary>
            public object Target => _weakReference.Target;
        }
    }
}
