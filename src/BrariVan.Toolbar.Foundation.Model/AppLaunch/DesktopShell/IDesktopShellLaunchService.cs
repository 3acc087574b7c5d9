/*
 * Carries an entry-point launch through its stages. BeginLaunchEntryPoint starts from a launch
 * message and yields a launch state. The On* methods take event DTOs for launching, launched,
 * failed and closed, and only the launching handler returns a progress stream; the other three
 * return nothing.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using System;
using System.Threading.Tasks;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    public interface IDesktopShellLaunchService
    {
        Task<IDesktopShellAppLaunchState> BeginLaunchEntryPoint(IDesktopShellAppLaunchMessage launchMessage);
        IObservable<DesktopShellProgressDto> OnEntryPointLaunching(DesktopShellEntryPointLaunchingEventDto launchingEvent);
        void OnEntryPointLaunched(DesktopShellApplicationEntryPointInstanceDto applicationEntryPointInstance);
        void OnEntryPointLaunchFailed(DesktopShellEntryPointLaunchFailedEventDto launchFailedEvent);
        void OnEntryPointClosed(DesktopShellEntryPointClosedEventDto closedEvent);
    }
}
