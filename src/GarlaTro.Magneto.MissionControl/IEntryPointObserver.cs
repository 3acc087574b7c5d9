/*
 * Declares the launch callbacks for an entry point; only the begin step returns a task that
 * callers can await, while end and fault notifications are synchronous.
 */
using System;
using System.Threading.Tasks;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace GarlaTro.Magneto.MissionControl
{
    internal interface IEntryPointObserver
    {
        Task OnBeginLaunchEntryPointAsync(DesktopShellApplicationEntryPointInstanceDto descriptor, DesktopShellOpenReason reason);
        void OnEndLaunchEntryPoint(DesktopShellApplicationEntryPointInstanceDto descriptor);
        void OnFaultedEntryPoint(DesktopShellApplicationEntryPointInstanceDto descriptor, Exception error);
    }
}
