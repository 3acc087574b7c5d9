/*
 * Contract for per-app inactivity. Activation takes a required authentication level. Tracking is
 * updated per launchable and paused or resumed per running application. A pseudo-lock query checks
 * a launchable, and two events ask for a running application to be activated or restarted.
 */
using System;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.MyAppsService;

namespace BrariVan.Toolbar.Foundation.Model.UserInactivity
{
    public interface IAppInactivityService
    {
        void Activate(RequiredAuthentication authenticationLevel);

        void ActivationCanceled(IRunningApplication runningApplication);

        event Action<IRunningApplication> ActivationRequired;

        event Action<IRunningApplication> RestartRequired;

        void UpdateInactivityTracking(ILaunchable app);

        bool IsPseudoLocked(ILaunchable app);

        void PauseInactivityTracking(IRunningApplication runningApplication);

        void ResumeInactivityTracking(IRunningApplication runningApplication);
    }
}
