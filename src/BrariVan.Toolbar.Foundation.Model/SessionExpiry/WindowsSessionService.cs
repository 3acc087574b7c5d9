/*
 * Exposes Windows session unlocks as an Rx stream of Unit built on SystemEvents.SessionSwitch,
 * delivered on the thread-pool scheduler from ISchedulerProvider.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Scheduler;
using Microsoft.Win32;

namespace BrariVan.Toolbar.Foundation.Model.SessionExpiry
{
    public class WindowsSessionService : IWindowsSessionService
    {
        private readonly ISchedulerProvider _schedulerProvider;

        private static readonly ILog Log = LogManager.GetLogger<WindowsSessionService>();

        public WindowsSessionService(ISchedulerProvider schedulerProvider)
        {
            _schedulerProvider = schedulerProvider;
        }

        /// <summary>
        /// A new observable is built on each read, and the SessionSwitch handler is attached per
        /// subscription and removed on dispose. Other switch reasons are filtered out and each
        /// unlock is logged before subscribers see it.
        /// </summary>
        public IObservable<Unit> SessionUnlocked =>
            Observable.FromEventPattern<SessionSwitchEventHandler, SessionSwitchEventArgs>(
                    handler => SystemEvents.SessionSwitch += handler,
                    handler => SystemEvents.SessionSwitch -= handler)
                .Where(x => x.EventArgs.Reason == SessionSwitchReason.SessionUnlock)
                .Do(x => Log.InfoFormat("SessionUnlock event has been received"),
                    (ex) => { Log.ErrorFormat("Exception with SessionSwitch event", ex); })
                .Select(x => Unit.Default)
                .ObserveOn(_schedulerProvider.ThreadPool);
    }
}
