/*
 * An entry point source that also registers further sources and returns a disposable for each
 * registration.
 */
using System;

namespace GarlaTro.Magneto.MissionControl.UI
{
    internal interface IEntryPointSourceSubject : IUiComponentEntryPointSource
    {
        IDisposable RegisterEntryPointSource(IUiComponentEntryPointSource source);
    }
}
