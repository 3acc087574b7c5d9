/*
 * Creates a progress-report observer for an entry point instance, returning false when none is
 * produced.
 */
using System;

using GarlaTro.Magneto.Ambassador.Contracts;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    public interface IEntryPointInstanceProgressObserverFactory
    {
        bool TryCreate(ApplicationEntryPointInstanceDescriptor instance, out IObserver<ProgressReport> observer);
    }
}
