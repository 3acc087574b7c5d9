/*
 * Tracks processes by remote view key and raises ProcessExited with the affected keys.
 */
using System;

using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    interface IExternalProcessTracker
    {
        event Action<UiKey[]> ProcessExited;

        void StartTracking(UiKey remoteViewId, int processId);

        void StopTracking(UiKey remoteViewId);
    }
}
