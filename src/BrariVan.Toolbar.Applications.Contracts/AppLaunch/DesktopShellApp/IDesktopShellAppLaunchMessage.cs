using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShell;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp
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
    public interface IDesktopShellAppLaunchMessage : ILaunchMessage
    {
        /// <summary>
        /// Gets the entry point key.
        /// </summary>
        /// <value>
        /// The entry point key.
        /// </value>
        string EntryPointKey { get; }

        /// <summary>
        /// Gets the entry point bundle application key.
        /// </summary>
        /// <value>
        /// The entry point bundle application key.
        /// </value>
        string EntryPointBundleAppKey { get; }

        /// <summary>
        /// Gets a value indicating whether this launch message was prepared or it will be prepared
        /// durring launch process.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this launch message was prepared; otherwise, <c>false</c>.
        /// </value>
        bool IsLaunchPrepared { get; }


        /// <summary>
        /// Represents the state of Desktop Shell App launch.
        /// </summary>
        IDesktopShellAppLaunchState LaunchState { get; set; }
    }
}
