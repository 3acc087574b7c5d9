/*
 * Tries to build a progress observer for a launching entry point; the boolean result tells whether
 * the out observer was created.
 */
using System;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace GarlaTro.Magneto.MissionControl.UI
{
    internal interface IMissionControlEntryPointInstanceProgressObserverFactory
    {
        bool TryCreate(DesktopShellEntryPointLaunchingEventDto instance, out IObserver<DesktopShellProgressDto> observer);
    }
}
