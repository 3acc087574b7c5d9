/*
 * Launches a bundle app end to end. It casts the incoming message to the bundle form, installs or
 * updates its package through the package manager, then builds the command line from the launch
 * parameters and the winning set of custom parameters. It creates the running-application object
 * first, starts the ambassador connection, and then starts the packaged process. It finally joins
 * the three by initialising the running application with the process, the awaited ambassador proxy
 * and a fresh ambassador client. Progress moves from CheckingForUpdate to LoadingApplication, and
 * an app keyed MagnetoWeb gets extra preparation before install and an exit handler on its
 * process.
 */
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Bundle;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;
using BrariVan.Toolbar.Applications.Contracts.Magneto.Bundle;
using BrariVan.Toolbar.Foundation.CommandLine;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle.Wcf;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web;
using BrariVan.Toolbar.Foundation.Model.Packages;
using BrariVan.Toolbar.Foundation.Model.Packages.E2ESupport;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.Synapse.Client.Consume;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle
{
    internal class MagnetoBundleAppRunner : IMagnetoBundleAppRunner
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(MagnetoBundleAppRunner));

        /// <summary>
        /// Key added to the launch parameters, which end up on the process command line.
        /// </summary>
        private const string AmbassadorInstanceParamName = "ambassadorInstanceId";

        private readonly IPackageManager _packageManager;
        private readonly IMagnetoBundleRunningApplicationFactory _runningApplicationFactory;
        private readonly IMagnetoAmbassadorConnector _magnetoAmbassadorConnector;
        private readonly IMagnetoWebBundleLauncher _magnetoWebBundleLauncher;
        private readonly IMagnetoWebExitHandler _magnetoWebExitHandler;
        private readonly IAppsLocationOverrideService _appsLocationOverrideService;
        private readonly IMagnetoAmbassadorClientFactory _ambassadorClientFactory;

        public MagnetoBundleAppRunner(IPackageManager packageManager, IMagnetoBundleRunningApplicationFactory runningApplicationFactory, IMagnetoAmbassadorConnector magnetoAmbassadorConnector,
            IMagnetoWebBundleLauncher magnetoWebBundleLauncher, IMagnetoWebExitHandler magnetoWebExitHandler, IAppsLocationOverrideService appsLocationOverrideService, IMagnetoAmbassadorClientFactory ambassadorClientFactory)
        {
            _packageManager = packageManager;
            _packageManager = packageManager;
            _runningApplicationFactory = runningApplicationFactory;
            _magnetoAmbassadorConnector = magnetoAmbassadorConnector;
            _magnetoWebBundleLauncher = magnetoWebBundleLauncher;
            _magnetoWebExitHandler = magnetoWebExitHandler;
            _appsLocationOverrideService = appsLocationOverrideService;
            _ambassadorClientFactory = ambassadorClientFactory;
        }

        /// <summary>
        /// Order matters: parameters are set before install, the ambassador connection starts
        /// before the process so it can catch the app's first connection, and it is awaited only
        /// after the process has started.
        /// </summary>
        public async Task<IRunningApplication> Run(ILaunchMessage launchMessage, IProgress<IProgressStatus> progress, CancellationToken cancellationToken, IPerformanceMonitor perfMonitor)
        {
            // A message that does not implement the bundle interface fails here with an
            // invalid-cast exception, before any progress is reported.
            var bundleAppLaunchMessage = (IMagnetoBundleAppLaunchMessage)launchMessage;
            var launchDetails = bundleAppLaunchMessage.GetLaunchDetails();

            Log.DebugFormat("Checking if .net app is up to date. Launch message: {0}. Details: {1}.", launchMessage, launchDetails);
            // Runs before the ambassador instance id is added, so the Parameters logged there do
            // not contain it.
            LogLaunchMessage(bundleAppLaunchMessage, launchDetails);

            progress.Report(ProgressStatus.CheckingForUpdate);

            // The running app is given its own instance id under this parameter name, so it can be
            // matched to the ambassador connection made below.
            launchMessage.Parameters[AmbassadorInstanceParamName] = launchMessage.AppInstanceId;

            // MagnetoWeb is matched by exact, case-sensitive key both here and for the exit hook
            // below.
            if (launchMessage.AppKey == "MagnetoWeb")
            {
                // Called before the package is installed, so any change it makes to the message is
                // in place for the install and for the command line built below.
                _magnetoWebBundleLauncher.PrepareMagnetoWebLaunch(launchMessage);
            }

            // Awaited without ConfigureAwait, so the code up to the process start resumes on the
            // caller's context if it has one; the cancellation token is passed in, so a cancelled
            // install or update ends the launch here.
            var package = await _packageManager.InstallOrUpdatePackage(bundleAppLaunchMessage, progress, cancellationToken);
            
            perfMonitor.RecordStep(@"Check for app update and download if required", StepReference.ApplicationPackaged);

            Log.DebugFormat("Launching Magneto bundle. Launch message: {0}. Details: {1}.", launchMessage, launchDetails);

            // Parameter precedence, lowest to highest: package parameters, then direct-link
            // parameters, then a local override command line.
            var customParameters = launchDetails.PackageCustomParameters;

            // A non-null direct-link value replaces the package parameters entirely, even when it
            // is empty; the two are never merged.
            if (launchMessage.DirectLinkAppParams != null)
            {
                Log.InfoFormat("Direct link parameters provided. Using them instead of package parameters from App Market: {0}", launchMessage.DirectLinkAppParams);
                customParameters = bundleAppLaunchMessage.DirectLinkAppParams;
            }

            var locationOverride = _appsLocationOverrideService.GetOverride(package.AppKey);
            // The helper decides from the override object itself whether its command line applies;
            // the override is passed to it exactly as returned, before any of its members is read
            // here.
            if(AppLocationOverrideDto.UseOverridenCmdline(locationOverride))
            {
                customParameters = locationOverride.AppCmdLine;
            }
            
            // Combines the message parameters, which now include the ambassador instance id, with
            // the chosen custom parameters into one command line.
            var commandLine = CommandLineParametersHelper.ToCommandLine(bundleAppLaunchMessage.Parameters, customParameters);

            // This is the last point where cancellation is honoured; once the process is started,
            // the launch runs to completion.
            cancellationToken.ThrowIfCancellationRequested();

            // Created before the process so the ambassador connector can be given it; it stays
            // uninitialised until the end of this method.
            var runningApplication = _runningApplicationFactory.Create(bundleAppLaunchMessage);

            // Hook Up Consume && Connect to any Amb's
            var connectingToAmbassador = _magnetoAmbassadorConnector.ConnectToBundleAmbassador(launchMessage.AppInstanceId, runningApplication);

            // ConfigureAwait(false) means the rest of this method, including the exit-event hook
            // and the final progress report, may run on a thread-pool thread.
            var process = await package.StartAsync(launchDetails.ExecutableName, commandLine, launchDetails.WorkingDir,
                bundleAppLaunchMessage.EnvironmentVariables, launchMessage.StartupToken, true, null, false).ConfigureAwait(false);

            if (launchMessage.AppKey == "MagnetoWeb")
            {
                // The handler is attached after the start, so an exit that happens before this
                // line is not seen.
                process.Exited += MagnetoWebProcessOnExited;
            }

            progress.Report(ProgressStatus.LoadingApplication);

            // An ambassador connection that fails leaves the started process running, with no
            // running application returned for it.
            var ambassadorProxy = await connectingToAmbassador;
            // A new client is created for each launch from the instance id and app key, after the
            // proxy is available.
            var magnetoAmbassadorClient = _ambassadorClientFactory.Create(launchMessage.AppInstanceId, launchMessage.AppKey);
            // Initialisation happens only once both the process and the proxy exist, so a returned
            // running application has all three parts set.
            runningApplication.Initialize(process, ambassadorProxy, magnetoAmbassadorClient);

            return runningApplication;
        }

        private void MagnetoWebProcessOnExited(object sender, EventArgs e)
        {
            // The sender is the process the handler was attached to, cast back to the process
            // interface; the handler runs on whichever thread raises Exited.
            var process = (IProcess) sender;
            _magnetoWebExitHandler.HandleMagnetoWebExit(process.ExitCode);
        }

        /// <summary>
        /// Writes the app's identity at Info level and the package and location details at Debug
        /// level; missing verification info logs those three fields as empty rather than throwing.
        /// </summary>
        private void LogLaunchMessage(IMagnetoBundleAppLaunchMessage launchMessage, IPackagedAppLaunchDetails launchDetails)
        {
            Log.InfoFormat("Launching Magneto bundle Application:");
            Log.InfoFormat("... Key: '{0}'", launchMessage.AppId);
            Log.InfoFormat("... AppVersion: '{0}'", launchMessage.AppVersion);
            Log.InfoFormat("... AppKey: '{0}'", launchMessage.AppKey);
            Log.DebugFormat("... ExecutableName: '{0}'", launchDetails.ExecutableName);
            Log.DebugFormat("... PackageCustomParameters: '{0}'", launchDetails.PackageCustomParameters);
            Log.DebugFormat("... PackageHash: '{0}'", launchDetails.PackageVerificationInfo?.PackageHash);
            Log.DebugFormat("... PackageHashAlgorithm: '{0}'", launchDetails.PackageVerificationInfo?.PackageHashAlgorithm);
            Log.DebugFormat("... PackageSizeBytes: '{0}'", launchDetails.PackageVerificationInfo?.PackageSizeBytes);
            Log.DebugFormat("... PackageVersion: '{0}'", launchDetails.PackageVersion);

            Log.DebugFormat("... IsSingleWindow: '{0}'", launchMessage.IsSingleWindow);
            Log.DebugFormat("... LocationName: '{0}'", launchMessage.LocationName);
            Log.DebugFormat("... LocationUrl: '{0}'", launchMessage.LocationUrl);
            Log.DebugFormat("... LogDirectory: '{0}'", launchMessage.LogDirectory);
            Log.DebugFormat("... App Name: '{0}'", launchMessage.Name);
            Log.DebugFormat("... Parameters: '{0}'", CommandLineParametersHelper.ToCommandLine(launchMessage.Parameters));
            Log.DebugFormat("... Referer: '{0}'", launchMessage.Referer);
            Log.DebugFormat("... Title: '{0}'", launchMessage.Title);
            Log.DebugFormat("... Type: '{0}'", launchMessage.Launchable.GetType().Name);
        }
    }
}
