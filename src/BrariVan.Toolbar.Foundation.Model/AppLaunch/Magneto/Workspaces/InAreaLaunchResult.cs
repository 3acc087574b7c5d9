using System;
using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    /// <summary>
    /// The outcome of a launch into a workspace area: the running app, or the failure that stopped it.
    /// </summary>
    public sealed class InAreaLaunchResult
    {
        private InAreaLaunchResult(IRunningApplication runningApplication, Exception exception)
        {
            RunningApplication = runningApplication;
            Exception = exception;
        }

        public bool Successfully => Exception == null;

        public IRunningApplication RunningApplication { get; }

        public Exception Exception { get; }

        public static InAreaLaunchResult FromApplication(IRunningApplication runningApplication) => new InAreaLaunchResult(runningApplication, null);

        public static InAreaLaunchResult FromException(Exception exception) => new InAreaLaunchResult(null, exception);
    }
}
