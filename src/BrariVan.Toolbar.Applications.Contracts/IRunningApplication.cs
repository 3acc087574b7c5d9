using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.DataAccess.Analytic;

namespace BrariVan.Toolbar.Applications.Contracts
{
    /// <summary>
    /// Represents a running process that is associated with an app.
    /// </summary>
    public interface IRunningApplication
    {
        /// <summary>
        /// Null when no process id is available.
        /// </summary>
        int? ProcessId { get; }

        IProcess Process { get; }

        ILaunchMessage LaunchMessage { get; }

        /// <summary>
        /// Brings any window of this app to front
        /// </summary>
        void BringToFront();

        /// <summary>
        /// Closes the app and records the reason it was closed.
        /// </summary>
        Task CloseApplication(AppClosingReason reason);

        /// <summary>
        /// Reloads the app using the given launch message.
        /// </summary>
        void TryReload(ILaunchMessage launchMessage);

        /// <summary>
        /// Raised with the closing application as sender.
        /// </summary>
        event System.Action<IRunningApplication, ApplicationClosedEventArgs> ApplicationClosed;
    }
}
