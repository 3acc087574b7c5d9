/*
 * Runs a desktop shell app from a launch message that carries its launch state. It marks the state
 * prepared and waits until another party reports the launch ready or launched. Only then does it
 * wrap the message in a running application; a close or failure reported in the meantime makes the
 * wait throw.
 */
#region

using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using BrariVan.Toolbar.Applications.Contracts;

#endregion

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    internal sealed class DesktopShellAppRunner : IDesktopShellAppRunner
    {
        public async Task<IRunningApplication> Run(ILaunchMessage launchMessage, IProgress<IProgressStatus> progress, CancellationToken cancellationToken, IPerformanceMonitor perfMonitor)
        {
            // this is required to avoid wrong launchMessage and launchState cast in wrong instance in .Net domain.
            var desktopShellLaunchMessage = launchMessage as IDesktopShellAppLaunchMessage;
            Argument.Require(desktopShellLaunchMessage != null, nameof(launchMessage), $"{nameof(launchMessage)} must be of type {nameof(IDesktopShellAppLaunchMessage)}");

            var launchState = desktopShellLaunchMessage.LaunchState;
            if (launchState is null)
            {
                throw new InvalidOperationException("Launch state is not assigned to desktop shell app launch message");
            }

            // SetPrepared also completes the start stage.
            launchState.SetPrepared();
            perfMonitor.RecordStep("Signaling launch prepared");

            // Resumes only after SetReady or SetLaunched is called; if SetClosed or SetFailed
            // faults the ready task first, its exception propagates out of Run.
            await launchState.ReadyCompletion.ConfigureAwait(false);

            var app = new DesktopShellRunningApplication(desktopShellLaunchMessage);
            perfMonitor.RecordStep("Opening screen");

            return app;
        }
    }
}
