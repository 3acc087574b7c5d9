/*
 * Launches an Electron app from its launch message. It makes sure the runtime named by the
 * message's alias is installed, installs or updates the app's own package, builds the runtime's
 * command line and launch settings, starts the process and wraps it as a running application. The
 * runtime step finishes before the package step, and progress moves through runtime check, package
 * check and loading. A process that exits during launch produces a closed-instance result rather
 * than an exception.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Electron;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.ProcessLauncher;
using BrariVan.Toolbar.Foundation.Model.Packages;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.Processes;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Electron
{
    internal sealed class ElectronApplicationRunner : IElectronApplicationRunner
    {
        private const string RemoteDebugPortSwitchName = "--remote-debugging-port";

        private static readonly ILog Log = LogManager.GetLogger<ElectronApplicationRunner>();
        private readonly IPackageManager _packageManager;
        private readonly IOutProcRunningApplicationFactory _runningApplicationFactory;
        private readonly IElectronRuntimeCache _electronRuntimeCache;
        private readonly IProcessVisibilityDetector _processVisibilityDetector;
        private readonly IStandardOutputRedirector _standardOutputRedirector;
        private readonly IElectronApplicationSettingsProvider _electronApplicationSettingsProvider;

        public ElectronApplicationRunner(IPackageManager packageManager,
            IOutProcRunningApplicationFactory runningApplicationFactory, IElectronRuntimeCache electronRuntimeCache,
            IProcessVisibilityDetector processVisibilityDetector, IStandardOutputRedirector standardOutputRedirector,
            IElectronApplicationSettingsProvider electronApplicationSettingsProvider)
        {
            _packageManager = packageManager;
            _runningApplicationFactory = runningApplicationFactory;
            _electronRuntimeCache = electronRuntimeCache;
            _processVisibilityDetector = processVisibilityDetector;
            _standardOutputRedirector = standardOutputRedirector;
            _electronApplicationSettingsProvider = electronApplicationSettingsProvider;
        }

        public async Task<IRunningApplication> Run(ILaunchMessage launchMessage, IProgress<IProgressStatus> progress, CancellationToken cancellationToken,
            IPerformanceMonitor perfMonitor)
        {
            // Only Electron launch messages may reach this runner, because any other message type
            // makes the cast throw InvalidCastException.
            var electronAppLaunchMessage = (IElectronAppLaunchMessage)launchMessage;
            var launchDetails = electronAppLaunchMessage.GetLaunchDetails();

            Log.Info($"Launching Electron application '{electronAppLaunchMessage.AppKey}' on runtime with alias '{electronAppLaunchMessage.ElectronRuntimeAlias}'");

            progress.Report(ProgressStatus.CheckingForRuntimeUpdate);

            // Awaited before the app package is touched, and the returned runtime is what later
            // starts the process.
            var runtime = await _electronRuntimeCache.GetOrInstallRuntime(electronAppLaunchMessage.ElectronRuntimeAlias, progress, cancellationToken)
                .ConfigureAwait(false);

            perfMonitor.RecordStep("Check for Electron runtime update and download if required", StepReference.Start);
            progress.Report(ProgressStatus.CheckingForUpdate);

            var package = await _packageManager.InstallOrUpdatePackage(electronAppLaunchMessage, progress, cancellationToken);
            perfMonitor.RecordStep("Check for Electron app package update and download if required", StepReference.Start);

            Log.Debug($"Launching Electron app. Launch message: {electronAppLaunchMessage}. Details: {launchDetails}.");

            var arguments = launchDetails.PackageCustomParameters;

            // Direct-link parameters replace the package's custom parameters outright, even when
            // empty, and the two are never merged.
            if (launchMessage.DirectLinkAppParams != null)
            {
                Log.Info($"Direct link parameters provided. Using them instead of package parameters from App Market: {launchMessage.DirectLinkAppParams}");
                arguments = launchMessage.DirectLinkAppParams;
            }

            // The executable name goes first, with outer quotes trimmed and added back once. So
            // main.js and a quoted main.js both become the quoted name, a space, then the chosen
            // arguments.
            var processArguments = "\"" + launchDetails.ExecutableName.Trim('"') + "\" " + arguments;

            var port = _electronApplicationSettingsProvider.GetAutomationPort();
            // Each call draws a new port, and when the provider returns null the debugging switch
            // is left out.
            if (port.HasValue)
            {
                processArguments = AddSwitch(processArguments, RemoteDebugPortSwitchName, port.Value.ToString());
            }

            // The startup token travels over standard input, and the process's output and error
            // streams go to a log file keyed by the app key.
            var parameters = new ElectronRuntimeLaunchParameters(
                arguments: processArguments,
                workingDirectory: package.InstallationDirectory,
                standardInput: launchMessage.StartupToken,
                runUnderToolbarJobObject: electronAppLaunchMessage.RunUnderToolbarJobObject,
                environmentVariables: launchMessage.EnvironmentVariables,
                standardOutputAction: (stdout, stderr) =>
                {
                    _standardOutputRedirector.RedirectStandardOutputToLogFile(launchMessage.AppKey, stdout, stderr);
                }
            );

            // Last cancellation point: once the runtime is asked to launch, this method no longer
            // checks the token.
            cancellationToken.ThrowIfCancellationRequested();

            progress.Report(ProgressStatus.LoadingApplication);

            try
            {
                var process = await runtime.Launch(parameters)
                    .ConfigureAwait(false);

                perfMonitor.RecordStep("Launch Process " + process.ProcessName);
                // With SkipWaitingForUI set, the running application is returned as soon as the
                // process starts.
                if (!launchMessage.SkipWaitingForUI)
                {
                    await _processVisibilityDetector.WaitForAppVisible(process).ConfigureAwait(false);
                    perfMonitor.RecordWaitingStep("Wait for app to become visible");
                    Log.Debug("Process became visible: " + process.ProcessName + ".");
                }

                return _runningApplicationFactory.Create(process, electronAppLaunchMessage);

            }
            catch (ProcessClosedWhileLaunchingException ex)
            {
                // An exit during launch becomes a closed instance carrying the exit code, and
                // other exceptions propagate to the caller.
                return new ClosedApplicationInstance(ex.ExitCode, electronAppLaunchMessage);
            }
        }

        /// <summary>
        /// Appends name=value, or the bare name when there is no value. If the name already occurs
        /// anywhere in the string as a plain substring, the arguments are returned unchanged with a
        /// warning. Example: arguments ending in --foo with port 20500 end in --foo
        /// --remote-debugging-port=20500.
        /// </summary>
        private string AddSwitch(string arguments, string switchName, string value = null)
        {
            if (arguments.Contains(switchName))
            {
                Log.Warn(value == null ? $"arguments already contains '{switchName}' parameter" : $"arguments has custom '{switchName}' parameter");
                return arguments;
            }

            if (value != null)
            {
                return $"{arguments} {switchName}={value}";
            }

            return $"{arguments} {switchName}";
        }
    }
}
