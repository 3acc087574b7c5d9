using System;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.Analytic;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchEvents
{
    /// <summary>
    /// This interface is used by different application launch handlers to report about a status of an application
    /// </summary>
    public interface IAppLaunchEventListener
    {
        /// <summary>
        /// Reported before the launch starts.
        /// </summary>
        void ReportLaunching(ILaunchMessage launchMessage);

        /// <summary>
        /// Reported once the application is running, together with its running instance.
        /// </summary>
        void ReportLaunched(ILaunchMessage launchMessage, IRunningApplication runningApplication);

        /// <summary>
        /// Reported when the launch is cancelled; only a message is passed, not an exception.
        /// </summary>
        void ReportLaunchCancelled(ILaunchMessage launchMessage, string exMessage);

        /// <summary>
        /// Reported when the launch fails, together with the exception that caused it.
        /// </summary>
        void ReportLaunchFailed(ILaunchMessage launchMessage, Exception exception);

        /// <summary>
        /// Reported when the application exits, with its exit code and the closing reason.
        /// </summary>
        void ReportClosed(ILaunchMessage launchMessage, int exitCode, AppClosingReason reason);
    }
}
