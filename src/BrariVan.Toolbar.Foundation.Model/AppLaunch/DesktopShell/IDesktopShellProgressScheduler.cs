/*
 * Accepts a callback that is handed an observer of progress DTOs to push values into.
 */
using System;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    internal interface IDesktopShellProgressScheduler
    {
        void Post(Action<System.IObserver<DesktopShellProgressDto>> generator);
    }
}
