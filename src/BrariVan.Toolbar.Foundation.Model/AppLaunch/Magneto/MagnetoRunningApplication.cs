/*
 * Represents one entry point inside a Magneto bundle process. Process identity and bring-to-front
 * are delegated to the bundle. A close can come from the bundle through OnEntryPointClosed or be
 * requested through DoCloseApplication; either way, ApplicationClosed is raised at most once.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle;
using BrariVan.Toolbar.Foundation.Processes;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto
{
    /// <summary>
    /// One entry point running inside a Magneto bundle process. It lives until the bundle reports
    /// the entry point closed or the entry point is closed from the toolbar, whichever comes first.
    /// </summary>
    internal class MagnetoRunningApplication : RunningApplicationBase, IMagnetoRunningApplication
    {
        private static readonly ILog Log = LogManager.GetLogger<MagnetoRunningApplication>();

        /// <summary>
        /// 0 until the first close, then 1; swapped atomically.
        /// </summary>
        private int _closed;

        public MagnetoRunningApplication(IMagnetoAppLaunchMessage launchMessage, IMagnetoBundleRunningApplication bundle)
            : base(launchMessage)
        {
            MagnetoAppLaunchMessage = launchMessage;
            Bundle = bundle;
        }

        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check.
        /// </summary>
        public override event Action<IRunningApplication, ApplicationClosedEventArgs> ApplicationClosed = delegate { };

        public IMagnetoAppLaunchMessage MagnetoAppLaunchMessage { get; }

        public IMagnetoBundleRunningApplication Bundle { get; }

        protected string EntryPointInstanceId => MagnetoAppLaunchMessage.AppInstanceId;

        /// <summary>
        /// Returns the bundle's process, not a process of the entry point's own.
        /// </summary>
        public override IProcess Process => Bundle.Process;

        public override int? ProcessId => Bundle.ProcessId;

        public override void BringToFront()
        {
            // Not awaited; failures are only logged with the instance id.
            Bundle.BringEntryPointToFront(EntryPointInstanceId).IgnoreAwait(Log, "Exception on bringing entry point {0} to front", EntryPointInstanceId);
        }

        public void OnEntryPointClosed(AppClosingReason appClosingReason)
        {
            // Only the first caller sees 0, so concurrent or repeated closes raise the event once.
            // The exit code passed is always 0.
            if (Interlocked.Exchange(ref _closed, 1) == 0)
            {
                ApplicationClosed(this, new ApplicationClosedEventArgs(0, appClosingReason));
            }
        }

        protected override Task DoCloseApplication(AppClosingReason reason)
        {
            // Does not call the bundle; it only marks the entry point closed and raises the event.
            OnEntryPointClosed(reason);
            return TaskHelper.CompletedTask;
        }

        public override void TryReload(ILaunchMessage launchMessage)
        {
        }
    }
}
