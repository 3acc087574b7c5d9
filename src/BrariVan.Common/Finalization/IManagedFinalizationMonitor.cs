using System;

namespace BrariVan.Common.Finalization
{
    /// <summary>
    /// The finalization monitor as the management instrumentation drives it.
    /// </summary>
    internal interface IManagedFinalizationMonitor
    {
        void SetCheckPeriod(TimeSpan checkPeriod);

        void Check();
    }
}
