/*
 * Holds a toolbar bundle's shutdown timeout; any TimeSpan, zero or negative included, is stored
 * unchecked.
 */
using System;

namespace GarlaTro.Magneto.MissionControl.Contracts
{
    public sealed class ToolbarApplicationBundleSettings
    {
        private readonly TimeSpan _shutdownTimeout;

        public ToolbarApplicationBundleSettings(TimeSpan shutdownTimeout)
        {
            _shutdownTimeout = shutdownTimeout;
        }


        public TimeSpan ShutdownTimeout => _shutdownTimeout;
    }
}
