/*
 * Launches a packaged .NET app from a launch message: it installs or updates the package, builds
 * the command line, starts the process and wraps it as a running application. Package parameters
 * come from the launch details unless direct link parameters are given, and a location override
 * with its own command line takes precedence over both. Progress is reported before the update
 * check and before loading, and each stage is recorded on the performance monitor. A process that
 * exits during launch yields a closed application instance with its exit code instead of an
 * exception.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DotNet;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.CommandLine;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.ProcessLauncher;
using BrariVan.Toolbar.Foundation.Model.Packages;
using BrariVan.Toolbar.Foundation.Model.Packages.E2ESupport;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.Processes;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DotNet
{
    internal class DotNetApplicationRunner : IDotNetApplicationRunner
    {
        private static readonly ILog Log = LogManager.GetLogger<DotNetApplicationRunner>();
        private readonly IPackageManager _packageManager;
        private readonly IOutProcRunningApplicationFactory _runningApplicationFactory;
        private readonly IProcessVisibilityDetector _processVisibilityDetector;
        private readonly IAppsLocationOverrideService _appsLocationOverrideService;

        public DotNetApplicationRunner(
            IPackageManager packageManager,
            IOutProcRunningApplicationFactory runningApplicationFactory,
            IProcessVisibilityDetector processVisibilityDetector,
            IAppsLocationOverrideService appsLocationOverrideService)
        {
            _packageManager = packageManager;
            _runningApplicationFactory = runningApplicationFactory;
            _processVisibilityDetector = processVisibilityDetector;
            _appsLocationOverrideService = appsLocationOverrideService;
        }

        public async Task<IRunningApplication> Run(ILaunchMessage launchMessage, IProgress<IProgressStatus> progress, CancellationToken cancellationToken, IPerformanceMonitor perfMonitor)
        {
            // The cast throws InvalidCastException if this runner is handed any other kind of
            // launch message.
            var dotNetLaunchMessage = (IDotNetAppLaunchMessage) launchMessage;
            var details = dotNetLaunchMessage.GetLaunchDetails();
            Log.DebugFormat("Checking if .net app is up to date. Launch message: {0}. Details: {1}.", dotNetLaunchMessage, details);
            LogLaunchMessage(dotNetLaunchMessage, details);
            
            progress.Report(ProgressStatus.CheckingForUpdate);
            // The package may be downloaded here; the cancellation token and progress are passed
            // through to the package manager.
            var package = await _packageManager.InstallOrUpdatePackage(dotNetLaunchMessage, progress, cancellationToken);
            perfMonitor.RecordStep("Check for app update and download if required", StepReference.MethodCall);

            Log.DebugFormat("Launching .net app. Launch message: {0}. Details: {1}.", dotNetLaunchMessage, details);
            
            var packageCustomParameters = details.PackageCustomParameters;
            // Only null is tested, so a non-null but empty value still replaces the package
            // parameters.
            if (launchMessage.DirectLinkAppParams != null)
            {
                Log.InfoFormat("Direct link parameters provided. Using them instead of package parameters from App Market: {0}", launchMessage.DirectLinkAppParams);
                packageCustomParameters = dotNetLaunchMessage.DirectLinkAppParams; 
            }
            var appLocationOverride = _appsLocationOverrideService.GetOverride(package.AppKey);
            // Applied last, so it wins: if details give "-a", direct link gives "-b" and
            // UseOverridenCmdline accepts an override with "-c", the command line is built from
            // "-c".
            if (AppLocationOverrideDto.UseOverridenCmdline(appLocationOverride))
            {
                packageCustomParameters = appLocationOverride.AppCmdLine;
            }
            string commandLine = dotNetLaunchMessage.Parameters.ToCommandLine(packageCustomParameters);

            // Last cancellation check in this method; starting the process and waiting for it to
            // become visible do not take the token.
            cancellationToken.ThrowIfCancellationRequested();
            try
            {
                progress.Report(ProgressStatus.LoadingApplication);
                var process = await package.StartAsync(details.ExecutableName, commandLine, details.WorkingDir, dotNetLaunchMessage.EnvironmentVariables, launchMessage.StartupToken, dotNetLaunchMessage.RunUnderToolbarJobObject).ConfigureAwait(false);
                perfMonitor.RecordStep("Launch Process " + process.ProcessName);  

                // When the message asks to skip waiting, the running application is returned as
                // soon as the process has started.
                if (dotNetLaunchMessage.SkipWaitingForUI == false)
                {
                    await _processVisibilityDetector.WaitForAppVisible(process).ConfigureAwait(false);
                    perfMonitor.RecordWaitingStep("Wait for process to become visible: " + process.ProcessName);
                    Log.DebugFormat("Process became visible: {0}.", process.ProcessName);
                }
                               
                return _runningApplicationFactory.Create(process, launchMessage);
            }
            catch (ProcessClosedWhileLaunchingException e)
            {
                // An exit during start or while waiting for visibility does not fail the launch:
                // callers get a closed instance holding the exit code, while other exceptions
                // propagate.
                return new ClosedApplicationInstance(e.ExitCode, launchMessage);
            }
        }

        /// <summary>
        /// Identity fields go to Info and the rest to Debug; verification fields use
        /// null-conditional access, so missing verification info logs as empty.
        /// </summary>
        private static void LogLaunchMessage(ILaunchMessage launchMessage, IPackagedAppLaunchDetails packagedAppLaunchDetails)
        {
            Log.InfoFormat("Launching DotNet Application:");
            Log.InfoFormat("... Key: '{0}'", launchMessage.AppId);
            Log.InfoFormat("... AppVersion: '{0}'", launchMessage.AppVersion);            
            Log.InfoFormat("... AppKey: '{0}'", launchMessage.AppKey);
            Log.DebugFormat("... ExecutableName: '{0}'", packagedAppLaunchDetails.ExecutableName);
            Log.DebugFormat("... PackageCustomParameters: '{0}'", packagedAppLaunchDetails.PackageCustomParameters);
            Log.DebugFormat("... PackageHash: '{0}'", packagedAppLaunchDetails.PackageVerificationInfo?.PackageHash);
            Log.DebugFormat("... PackageHashAlgorithm: '{0}'", packagedAppLaunchDetails.PackageVerificationInfo?.PackageHashAlgorithm);
            Log.DebugFormat("... PackageSizeBytes: '{0}'", packagedAppLaunchDetails.PackageVerificationInfo?.PackageSizeBytes);
            Log.DebugFormat("... PackageVersion: '{0}'", packagedAppLaunchDetails.PackageVersion);
            
            Log.DebugFormat("... IsSingleWindow: '{0}'", launchMessage.IsSingleWindow);
            Log.DebugFormat("... LocationName: '{0}'", launchMessage.LocationName);
            Log.DebugFormat("... LocationUrl: '{0}'", launchMessage.LocationUrl);
            Log.DebugFormat("... LogDirectory: '{0}'", launchMessage.LogDirectory) ;
            Log.DebugFormat("... App Name: '{0}'", launchMessage.Name); 
            // Logged with null package parameters, so this can differ from the command line used
            // at launch.
            Log.DebugFormat("... Parameters: '{0}'", launchMessage.Parameters.ToCommandLine(null));
            Log.DebugFormat("... Referer: '{0}'", launchMessage.Referer);
            Log.DebugFormat("... Title: '{0}'", launchMessage.Title);
            Log.DebugFormat("... Type: '{0}'", launchMessage.Launchable.GetType().Name);
        }
    }
}
