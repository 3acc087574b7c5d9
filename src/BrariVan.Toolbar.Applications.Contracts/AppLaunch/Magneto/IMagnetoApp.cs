/*
 * A Magneto app is a toolbar app whose launch details hold the entry point, the bundle, the
 * initial window size and state, and the workspace details. They also say whether the default size
 * and layout apply on launch. IMagnetoAppLaunchMessage carries the same details type.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Electron;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Java;
using BrariVan.Shell.Contracts.Modularity;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto
{
    public interface IMagnetoApp : IToolbarApp
    {
        IMagnetoAppLaunchDetails MagnetoAppLaunchDetails { get; }
    }

    public interface IMagnetoAppLaunchDetails
    {
        /// <summary>
        /// Two entry point keys are kept, an initial one and a calculated one; how the calculated
        /// one is derived is left to implementations.
        /// </summary>
        string InitialEntryPointKey { get; }
        string CalculatedEntryPointKey { get; }
        bool IsBeforeUnloadPermitted { get; }
        string BundleAppKey { get; }
        int InitialWidth { get; }
        int InitialHeight { get; }
        bool IsInitiallyMaximized { get; }
        bool IsPopup { get; }
        MagnetoWorkspaceDetails WorkspaceDetails { get; }
        bool ApplyDefaultSizeOnLaunch { get; }
        bool ApplyDefaultLayoutOnLaunch { get; }
    }
}
