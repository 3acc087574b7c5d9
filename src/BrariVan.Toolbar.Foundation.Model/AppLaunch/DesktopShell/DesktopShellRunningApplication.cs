/*
 * Represents an application whose lifetime is driven by close notifications rather than by a local
 * process. OnEntryPointClosed records the close reason and fires the ApplicationClosed handlers. A
 * handler added after that is called at once with the stored reason, so late subscribers still
 * learn of the close. The process-related members do nothing or report no process.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    internal class DesktopShellRunningApplication : RunningApplicationBase, IDesktopShellRunningApplication
    {
        private static readonly ILog Log = LogManager.GetLogger<DesktopShellRunningApplication>();

        private AppClosingReason? _closeReason;
        private readonly object _closeEventSync = new object();
        /// <summary>
        /// Starts as an empty handler that callers cannot remove, so the snapshot invoked in
        /// OnEntryPointClosed is never null.
        /// </summary>
        private Action<IRunningApplication, ApplicationClosedEventArgs> _onAppClosed = (app, reason) => { };

        public DesktopShellRunningApplication(IDesktopShellAppLaunchMessage launchMessage)
            : base(launchMessage)
        {
            // A missing LaunchState is rejected because the entry point instance is taken from it.
            if (launchMessage.LaunchState == null)
            {
                throw new ArgumentException("LaunchState must be set", nameof(launchMessage));
            }

            ApplicationEntryPointInstance = launchMessage.LaunchState.ApplicationEntryPointInstance;
        }

        public override event Action<IRunningApplication, ApplicationClosedEventArgs> ApplicationClosed
        {
            add
            {
                AppClosingReason? reason = null;

                // The lock pairs the check with the add, so a handler either joins the delegate
                // before OnEntryPointClosed takes its snapshot or sees the stored reason; it
                // cannot be missed.
                lock (_closeEventSync)
                {
                    if (_closeReason.HasValue)
                    {
                        reason = _closeReason.Value;
                    }
                    else
                    {
                        _onAppClosed += value;
                    }
                }

                if (reason.HasValue)
                {
                    Log.DebugFormat("Instance {0} is already exited with exit code {1}", ApplicationEntryPointInstance, reason.Value);
                    // Invoked outside the lock so a handler that subscribes or closes again does
                    // not run under it; the exit code passed is always 0.
                    value(this, new ApplicationClosedEventArgs(0, reason.Value));
                }
            }

            remove
            {
                lock (_closeEventSync)
                {
                    _onAppClosed -= value;
                }
            }
        }

        public DesktopShellApplicationEntryPointInstanceDto ApplicationEntryPointInstance { get; private set; }

        public void OnEntryPointClosed(AppClosingReason reason)
        {
            Log.InfoFormat("CloseApplication({0}) called for {1}", reason, ApplicationEntryPointInstance);

            Action<IRunningApplication, ApplicationClosedEventArgs> onClosed;
            // Reason and delegate snapshot are taken together, and the handlers run outside the
            // lock. A second call stores the new reason and runs the handlers again.
            lock (_closeEventSync)
            {
                _closeReason = reason;
                onClosed = _onAppClosed;
            }

            onClosed(this, new ApplicationClosedEventArgs(0, reason));
        }

        public override int? ProcessId
        {
            get { return null; }
        }

        public override void BringToFront()
        {
        }

        protected override Task DoCloseApplication(AppClosingReason reason)
        {
            return TaskHelper.CompletedTask;
        }

        public override void TryReload(ILaunchMessage launchMessage)
        {
        }

        public override string ToString()
        {
            return base.ToString() + ", entryPointInstanceId = " + ApplicationEntryPointInstance.EntryPoint.EntryPointInstanceId;
        }
    }
}
