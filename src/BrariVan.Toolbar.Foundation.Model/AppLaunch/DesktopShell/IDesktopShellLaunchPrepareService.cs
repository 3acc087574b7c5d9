/*
 * Prepares a launch from its launch state and reports progress as an observable of
 * DesktopShellProgressDto values.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShell;
using System;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    internal interface IDesktopShellLaunchPrepareService
    {
        IObservable<DesktopShellProgressDto> PrepareLaunch(IDesktopShellAppLaunchState launchState);
    }
}
