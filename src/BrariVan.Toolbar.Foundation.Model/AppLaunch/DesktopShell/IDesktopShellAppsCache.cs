/*
 * Looks up desktop-shell apps: an entry-point app by entry-point id and app key, a bundle by app
 * key, all bundles as an array, and the related launchables for an app. The Updated event carries
 * no data, so handlers must query again to get current values.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using System;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    internal interface IDesktopShellAppsCache
    {
        event Action Updated;
        IDesktopShellApp GetEntryPointApp(string entryPointId, string appKey);
        IDesktopShellBundleApp GetBundleForApp(string appKey);
        IDesktopShellBundleApp[] GetBundleApps();
        ILaunchable[] GetRelatedApplications(IDesktopShellApp app);
    }
}
