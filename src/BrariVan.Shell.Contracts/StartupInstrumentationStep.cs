/*
 * Immutable record of one startup step: a non-empty name, its timestamp and an integer duration,
 * of which only the name is checked.
 */
using System;
using System.ComponentModel;
using BrariVan.Common;

namespace BrariVan.Shell.Contracts
{
    [ImmutableObject(true)]
    public sealed class StartupInstrumentationStep
    {
        public StartupInstrumentationStep(string name, DateTime timestamp, int duration)
        {
            Guard.ArgumentIsNotEmpty(name, "name");
            Name = name;
            Timestamp = timestamp;
            Duration = duration;
        }

        public string Name { get; private set; }

        public DateTime Timestamp { get; private set; }

        public int Duration { get; private set; }
    }
}
