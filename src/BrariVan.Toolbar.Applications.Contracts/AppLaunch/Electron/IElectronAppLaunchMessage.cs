using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Electron
{
    /// <summary>
    /// Appears during the phase when the
    /// application launch is requested, but was not executed yet.
    /// The message has all the correct parameters about how the app 
    /// should be started based on the user configuration.
    /// This message is needed primarily for .NET applications, as
    /// they have 2 processes that needs to be started in a particular order
    /// and they need command line parameters for both processes.
    /// It is valid only while the application is being launched.
    /// </summary>
    public interface IElectronAppLaunchMessage : IPackagedAppLaunchMessage
    {
        /// <summary>
        /// Runtime alias carried into the launch, matching IElectronApp.ElectronRuntimeAlias.
        /// </summary>
        string ElectronRuntimeAlias { get; }
    }
}
