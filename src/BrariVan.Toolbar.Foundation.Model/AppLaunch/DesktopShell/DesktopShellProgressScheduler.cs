/*
 * Binds one observer to a thread-pool action queue: Post wraps the caller's action so that it
 * receives this observer, and hands the wrapped action to the queue to run.
 */
using System;
using BrariVan.Toolbar.Foundation.Synchronization;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    internal sealed class DesktopShellProgressScheduler : IDesktopShellProgressScheduler
    {
        private readonly IObserver<DesktopShellProgressDto> _observer;
        private readonly ThreadPoolActionQueue _actionQueue = new ThreadPoolActionQueue();

        public DesktopShellProgressScheduler(IObserver<DesktopShellProgressDto> observer)
        {
            _observer = observer;
        }

        public void Post(Action<IObserver<DesktopShellProgressDto>> generator)
        {
            _actionQueue.Post(() => generator(_observer));
        }
    }
}
