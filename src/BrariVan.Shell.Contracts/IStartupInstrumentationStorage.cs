/*
 * Writes startup instrumentation steps, returning an observable bool, and reports whether it is
 * enabled.
 */
using System;
using System.Collections.Generic;

namespace BrariVan.Shell.Contracts
{
    public interface IStartupInstrumentationStorage
    {
        bool Enabled { get; }

        IObservable<bool> Write(IEnumerable<StartupInstrumentationStep> steps);
    }
}
