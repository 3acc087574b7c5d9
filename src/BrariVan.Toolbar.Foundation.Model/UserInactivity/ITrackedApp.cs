/*
 * Internal per-app tracker: it updates its launchable, tries to start tracking with a string
 * callback, stops, and exposes IsStopped.
 */
using System;
using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.UserInactivity
{
    internal interface ITrackedApp
    {
        void UpdateApp(ILaunchable newApp);
        bool IsStopped { get; }

        ILaunchable App { get; }

        void TryStartTrackingInactivity(Action<string> callback);

        void StopTracking();
    }
}
