/*
 * Turns each NotifyConnected call into a Connected notification, delivered to subscribers on the
 * default Rx scheduler rather than the calling thread.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    [ManualRegistration]
    internal sealed class DesktopShellMissionControlConnectionNotifier : IDesktopShellMissionControlConnectionNotifier
    {
        private event Action ConnectedInternal = () => { };
        public DesktopShellMissionControlConnectionNotifier()
        {
            // FromEvent attaches a handler per subscription, so notifications raised before anyone
            // subscribes are not replayed.
            Connected = Observable.FromEvent(x => ConnectedInternal += x, x => ConnectedInternal -= x)
                .ObserveOn(System.Reactive.Concurrency.Scheduler.Default);
        }

        public IObservable<System.Reactive.Unit> Connected { get; private set; }
        public void NotifyConnected()
        {
            ConnectedInternal();
        }
    }
}
