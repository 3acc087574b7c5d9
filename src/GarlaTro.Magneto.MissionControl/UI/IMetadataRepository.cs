/*
 * Answers metadata questions about entry points and applications: whether a view is a singleton,
 * its icon bytes, title, optional size and factory key, an application's bundle id, the
 * applications in a bundle, and an application's shutdown timeout.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace GarlaTro.Magneto.MissionControl.UI
{
    internal interface IMetadataRepository
    {
        bool IsSingletonEntryPointView(DesktopShellApplicationEntryPointDto entryPoint);
        string GetApplicationBundleId(string applicationId);
        byte[] GetViewIcon(DesktopShellApplicationEntryPointDto entryPoint);
        string GetViewTitle(DesktopShellApplicationEntryPointDto entryPoint);
        Size? GetViewSize(DesktopShellApplicationEntryPointDto entryPoint);
        UiKey GetEntryPointViewFactoryKey(DesktopShellApplicationEntryPointDto entryPoint);
        IEnumerable<string> GetApplications(string bundleId);

        TimeSpan GetApplicationShutdownTimeout(string applicationId);
    }
}
