/*
 * Contract for shared session-expiry state, extending restart confirmation. It exposes observable
 * streams for restart-all requests and background relogin state, the expired launchables and a
 * restart-confirmed event. It has methods to request restart-all and report relogin changes, and
 * memorizing expiring applications returns a disposable handle.
 */
using System;
using System.Reactive;
using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.SessionExpiry
{
    public interface ISessionExpiryState : ISessionRestartConfirmationService
    {
        IObservable<Unit> ForceRestartAll { get; }
        IObservable<BackgroundReloginState> ReloginState { get; }

        ILaunchable[] ExpiredApps { get; }

        event Action SessionRestartConfirmed;

        void SetRestartAllRequired();
        void NotifyAboutBackgroundReloginStateChanged(BackgroundReloginState state);

        IDisposable MemorizeExpiringApplications();
    }
}
