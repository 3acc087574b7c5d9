/*
 * Wraps an observer of DesktopShellProgressDto values in an IDesktopShellProgress object.
 */
using GarlaTro.Magneto.MissionControl.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    internal interface IDesktopShellProgressFactory
    {
        IDesktopShellProgress Create(System.IObserver<DesktopShellProgressDto> observer);
    }
}
