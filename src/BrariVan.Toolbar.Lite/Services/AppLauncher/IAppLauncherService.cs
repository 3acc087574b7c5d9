using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Lite.Model.Configuration;
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Lite.Services.AppLauncher
{
    /// <summary>
    /// LaunchSucceeded reports the area, the app key and the arguments used; LaunchFailed carries
    /// no details.
    /// </summary>
    public interface IAppLauncherService
    {
        /// <summary>
        /// Launches one or several apps.
        /// </summary>
        Task LaunchAsync(string[] args);

        /// <summary>
        /// Launch a single app in a specifc area.
        /// </summary>
        Task LaunchInArea(UiKey areadId, string appKey, ILiteCommandLineArguments commandLineParameters);

        /// <summary>
        /// Indicates whether an app launch is ongoing.
        /// </summary>
        Task Launching { get; }

        /// <summary>
        /// Notifies when launching an app succeeds.
        /// </summary>
        event Action<UiKey, string, ILiteCommandLineArguments> LaunchSucceeded;

        /// <summary>
        /// Notifies when launching an app fails.
        /// </summary>
        event Action LaunchFailed;
    }
}
