/*
 * Runs one Java app launch in three awaited stages, each reported to progress and recorded with
 * perfMonitor: get the runtime, download the package, start the process. The runtime also shapes
 * the download, since runtime.IsX64 is passed to the JNLP client. A process that exits during
 * launch yields a ClosedApplicationInstance with its exit code. Other exceptions, including
 * cancellation, reach the caller.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Java;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Runtime;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.ProcessLauncher;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java
{
    /// <summary>
    /// Launches a Java Web Start app: gets the app's Java runtime, downloads the JNLP and its
    /// resources into the app's location folder and starts the app on that runtime.
    /// </summary>
    internal sealed class JavaApplicationRunner : IJavaApplicationRunner
    {
        private static readonly ILog Log = LogManager.GetLogger<JavaApplicationRunner>();

        private readonly IJavaRuntimeCache _javaRuntimeCache;
        private readonly IJnlpServiceClient _jnlpServiceClient;
        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        private readonly IOutProcRunningApplicationFactory _runningApplicationFactory;

        public JavaApplicationRunner(
            IJavaRuntimeCache javaRuntimeCache,
            IJnlpServiceClient jnlpServiceClient,
            IToolbarDirectoriesProvider toolbarDirectoriesProvider,
            IOutProcRunningApplicationFactory runningApplicationFactory)
        {
            _javaRuntimeCache = javaRuntimeCache;
            _jnlpServiceClient = jnlpServiceClient;
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
            _runningApplicationFactory = runningApplicationFactory;
        }

        public async Task<IRunningApplication> Run(ILaunchMessage launchMessage, IProgress<IProgressStatus> progress, CancellationToken cancellationToken, IPerformanceMonitor perfMonitor)
        {
            // The cast throws InvalidCastException for any other kind of launch message, so only
            // Java launch messages may be routed to this runner.
            var javaLaunchMessage = (IJavaAppLaunchMessage)launchMessage;
            var details = javaLaunchMessage.JavaAppDetails;
            Log.InfoFormat("Launching Java application {0} using url '{1}' on runtime {2}", launchMessage.AppKey, launchMessage.LocationUrl, details.RuntimeVersion);

            progress.Report(ProgressStatus.CheckingForRuntimeUpdate);
            // RuntimePath is passed along with the version, and the cache call reports through the
            // same progress. ConfigureAwait(false) lets the rest of Run continue off the caller's
            // synchronization context, so nothing after the awaits may rely on the UI thread.
            var runtime = await _javaRuntimeCache.GetOrCreateAsync(details.RuntimeVersion, progress, cancellationToken, details.RuntimePath).ConfigureAwait(false);
            perfMonitor.RecordStep("Check for Java runtime update and download if required");

            progress.Report(ProgressStatus.CheckingForUpdate);
            // Files go into the folder for this app key and location name, so different locations
            // of the same app download into separate folders.
            var targetFolder = _toolbarDirectoriesProvider.GetApplicationLocationDirectory(launchMessage.AppKey, launchMessage.LocationName);
            // Percentages from the download become DownloadProgress statuses; for example, 40
            // reported by the client is sent on as ProgressStatus.DownloadProgress(40).
            var downloadProgress = new Progress<int>(percentage => progress.Report(ProgressStatus.DownloadProgress(percentage)));
            var javaPackage = await _jnlpServiceClient.DownloadJavaPackage(launchMessage.LocationUrl, targetFolder, runtime.IsX64, downloadProgress, cancellationToken).ConfigureAwait(false);
            perfMonitor.RecordStep("Download JNLP and its resources");

            // Checked once more after the download, so a cancel that arrived during it stops the
            // launch before any process starts.
            cancellationToken.ThrowIfCancellationRequested();
            try
            {
                progress.Report(ProgressStatus.LoadingApplication);
                var process = await runtime.LaunchApp(launchMessage.AppKey, javaPackage, launchMessage.Parameters, launchMessage.EnvironmentVariables,
                    launchMessage.StartupToken, progress, cancellationToken, perfMonitor, customParameters: launchMessage.DirectLinkAppParams).ConfigureAwait(false);
                // A successful launch is wrapped together with the launch message, so the running
                // application keeps its app key and parameters.
                return _runningApplicationFactory.Create(process, launchMessage);
            }
            catch (ProcessClosedWhileLaunchingException e)
            {
                // The process ended before launch finished. The caller still gets an
                // IRunningApplication, built from the exit code, instead of an exception.
                return new ClosedApplicationInstance(e.ExitCode, launchMessage);
            }
        }
    }
}
