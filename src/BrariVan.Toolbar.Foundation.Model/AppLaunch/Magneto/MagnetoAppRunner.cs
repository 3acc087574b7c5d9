/*
 * Runs a Magneto launch message in two awaited steps: it gets a running bundle from the
 * repository, then launches the entry point in it. Each step is recorded on the performance
 * monitor.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.Foundation.Instrumentation;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto
{
    /// <summary>
    /// Launches a Magneto entry point: starts (or reuses) its bundle, then launches the entry
    /// point inside it.
    /// </summary>
    internal sealed class MagnetoAppRunner : IMagnetoAppRunner
    {
        private static readonly ILog Log = LogManager.GetLogger<MagnetoAppRunner>();

        private readonly IMagnetoBundleRepository _magnetoBundleRepository;

        public MagnetoAppRunner(IMagnetoBundleRepository magnetoBundleRepository)
        {
            _magnetoBundleRepository = magnetoBundleRepository;
        }

        public async Task<IRunningApplication> Run(ILaunchMessage launchMessage, IProgress<IProgressStatus> progress, CancellationToken cancellationToken, IPerformanceMonitor perfMonitor)
        {
            // The cast gives null for any other message kind, and the requirement on the next line
            // rejects that before any work starts.
            var magnetoAppLaunchMessage = launchMessage as IMagnetoAppLaunchMessage;
            Argument.Require(magnetoAppLaunchMessage != null, "launchMessage", "launchMessage must be of type IMagnetoAppLaunchMessage");

            // progress and perfMonitor are used without null checks, so callers must pass both.
            progress.Report(ProgressStatus.Initializing);
            Log.InfoFormat("Launching magneto app '{0}' with url '{1}'", magnetoAppLaunchMessage.AppKey, magnetoAppLaunchMessage.LocationUrl);

            var runningBundle = await _magnetoBundleRepository.LaunchBundle(magnetoAppLaunchMessage, progress, cancellationToken).ConfigureAwait(false);
            perfMonitor.RecordStep("Launching magneto bundle");

            // The running-application object is created before the entry point is launched, so the
            // bundle receives the same instance that Run returns.
            var runningApp = new MagnetoRunningApplication(magnetoAppLaunchMessage, runningBundle);
            await runningBundle.LaunchEntryPoint(runningApp).ConfigureAwait(false);
            perfMonitor.RecordStep("Launching entry point");
            Log.DebugFormat("{0}: Entry point launched", magnetoAppLaunchMessage.AppKey);

            return runningApp;
        }
    }
}
