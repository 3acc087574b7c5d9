using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.CommandLine;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.ProcessLauncher;
using BrariVan.Toolbar.Foundation.Model.Packages;
using BrariVan.Toolbar.Foundation.Model.Packages.E2ESupport;
using BrariVan.Toolbar.Foundation.Model.Packages.InstalledPackages;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.Processes;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Exe
{
    internal sealed class ExeApplicationRunner : IExeApplicationRunner
    {
        private static readonly ILog Log = LogManager.GetLogger<ExeApplicationRunner>();

        private readonly IOutProcRunningApplicationFactory _runningApplicationFactory;
        private readonly IAppInstallationErrorHandlerFactory _appInstallationErrorHandler;
        private readonly IPackageFactory _packageFactory;
        private readonly IProcessVisibilityDetector _processVisibilityDetector;
        private readonly IAppsLocationOverrideService _appsLocationOverrideService;

        public ExeApplicationRunner(
            IOutProcRunningApplicationFactory runningApplicationFactory,
            IAppInstallationErrorHandlerFactory appInstallationErrorHandler,
            IPackageFactory packageFactory,
            IProcessVisibilityDetector processVisibilityDetector,
            IAppsLocationOverrideService appsLocationOverrideService)
        {
            _runningApplicationFactory = runningApplicationFactory;
            _appInstallationErrorHandler = appInstallationErrorHandler;
            _packageFactory = packageFactory;
            _processVisibilityDetector = processVisibilityDetector;
            _appsLocationOverrideService = appsLocationOverrideService;
        }

        public async Task<IRunningApplication> Run(ILaunchMessage launchMessage, IProgress<IProgressStatus> progress, CancellationToken cancellationToken, IPerformanceMonitor perfMonitor)
        {
            Log.InfoFormat("Launching .exe application {0} using url '{1}'", launchMessage.Name, launchMessage.LocationUrl);

            if (launchMessage.LocationUrl.StartsWith("file://"))
            {
                return await RunLegacy(launchMessage, progress, cancellationToken, perfMonitor).ConfigureAwait(false);
            }

            // The placeholder is replaced first, then environment variables are expanded, then the
            // string is split by CommandLineArgsEncoder; element 0 is the executable and its
            // directory becomes the working directory.
            var decoded = CommandLineArgsEncoder.Decode(Environment.ExpandEnvironmentVariables(launchMessage.LocationUrl
                .Replace("%toolbar.parameters%",
                    CommandLineParametersHelper.ToCommandLine(launchMessage.Parameters))));

            var executable = decoded[0];
            var workingDirectory = Path.GetDirectoryName(executable);

            string args;
            var directLinkAppParams = launchMessage.DirectLinkAppParams;
            var appLocationOverride = _appsLocationOverrideService.GetOverride(launchMessage.AppKey);
            // Argument sources in priority order: an override command line, used as is with no
            // placeholder or variable expansion; direct link parameters, with the placeholder
            // replaced and variables expanded but not re-encoded; otherwise the decoded tokens
            // after the executable. For example, decoding into an executable and two tokens passes
            // just those two tokens, re-encoded, as args.
            if (AppLocationOverrideDto.UseOverridenCmdline(appLocationOverride))
            {
                args = appLocationOverride.AppCmdLine;
            }
            else if (directLinkAppParams != null)
            {
                Log.InfoFormat("Direct link parameters provided. Using them instead of parameters from App Market: {0}", directLinkAppParams);
                args = directLinkAppParams
               .Replace("%toolbar.parameters%",
                    CommandLineParametersHelper.ToCommandLine(launchMessage.Parameters));

                args = Environment.ExpandEnvironmentVariables(args);
            }
            else
            {
                args = CommandLineArgsEncoder.Encode(decoded.Skip(1));
            }

            progress.Report(ProgressStatus.LoadingApplication);
            Log.InfoFormat("Launching '{0}' with args '{1}' in directory '{2}'", executable, args, workingDirectory);

            var package = _packageFactory.Create(launchMessage.AppKey, launchMessage.LocationName, launchMessage.AppVersion, workingDirectory);

            IProcess process;
            try
            {
                // The catch clauses below also cover the visibility wait, so a failure while
                // waiting is reported as a launch failure too.
                process = await package.StartAsync(executable, args, null, launchMessage.EnvironmentVariables, launchMessage.StartupToken).ConfigureAwait(false);
                perfMonitor.RecordStep("Launch Process " + process.ProcessName);

                // With SkipWaitingForUI set, the running application is created as soon as the
                // process has started.
                if (!launchMessage.SkipWaitingForUI)
                {
                    await _processVisibilityDetector.WaitForAppVisible(process).ConfigureAwait(false);
                    perfMonitor.RecordWaitingStep("Wait for app to become visible");

                    Log.DebugFormat("Process became visible: {0}.", process.ProcessName);
                }
            }
            catch (ProcessClosedWhileLaunchingException e)
            {
                // A process that exits during launch yields a ClosedApplicationInstance carrying
                // its exit code instead of an error.
                return new ClosedApplicationInstance(e.ExitCode, launchMessage);
            }
            catch (Exception ex)
            {
                string msg = $"Error on launching pre-installed app: {executable}";
                Log.ErrorFormat(msg);

                // Other failures are rethrown with a user-facing recommendation, the original
                // exception kept as the inner exception.
                throw new AppLaunchFailWithRecommendationException(msg,
                    "Application is missing or corrupted. Please contact your support representative.", ex);
            }

            return _runningApplicationFactory.Create(process, launchMessage);
        }

        private async Task<IRunningApplication> RunLegacy(ILaunchMessage launchMessage, IProgress<IProgressStatus> progressMediator, CancellationToken cancellationToken, IPerformanceMonitor perfMonitor)
        {
            // Runs on the thread pool with the cancellation token; the lambda's result is the
            // wrapper around the started process.
            ProcessWrapper process = await TaskHelper.ScheduleOnThreadPool(async () =>
            {
                progressMediator.Report(ProgressStatus.LoadingApplication);

                var commandLine = launchMessage.LocationUrl.Replace("file://", "");
                commandLine = commandLine.Replace("%toolbar.parameters%", CommandLineParametersHelper.ToCommandLine(launchMessage.Parameters));

                Log.InfoFormat("Launching legacy .exe application {0} with command line: '{1}'...", launchMessage.Name, commandLine);

                var p = new Process
                {
                    StartInfo =
                    {
                        FileName = "cmd",
                        Arguments = "/c " + commandLine,
                        CreateNoWindow = true,
                        UseShellExecute = false,
                        RedirectStandardInput = !string.IsNullOrEmpty(launchMessage.StartupToken)
                    },
                    EnableRaisingEvents = true
                };

                // Only a Win32Exception from Start is converted into an ApplicationException;
                // other exceptions propagate unchanged.
                try
                {
                    p.Start();
                    perfMonitor.RecordStep(string.Format("Launch process {0}", commandLine));
                }
                catch (Win32Exception ex)
                {
                    Log.ErrorFormat("An error occurred while launching application {0}", ex, launchMessage.Name);
                    throw new ApplicationException($"Cannot launch {launchMessage.Title} as it appears not to be installed", ex);
                }
                Log.InfoFormat("Application {0} launched.", launchMessage.Name);
                
                // Standard input is redirected only when a startup token exists, so the write is
                // guarded by the same condition; the token is written without a newline.
                if (!string.IsNullOrEmpty(launchMessage.StartupToken))
                {
                    Log.InfoFormat("Writing startup token to stdin of {0}", launchMessage.Name);
                    await p.StandardInput.WriteAsync(launchMessage.StartupToken);
                }

                return new ProcessWrapper(p);
            }, cancellationToken);

            var application = _runningApplicationFactory.Create(process, launchMessage);
            // The exit-code handler is attached only on the legacy path.
            HandleProcessErrorExitCode(launchMessage, application);

            return application;
        }

        private void HandleProcessErrorExitCode(ILaunchMessage launchMessage, IRunningApplication application)
        {
            // Declared as null first so the lambda can refer to itself when unsubscribing.
            Action<IRunningApplication, ApplicationClosedEventArgs> onApplicationClosed = null;
            onApplicationClosed = (runningApplication, args) =>
            {
                // Unsubscribing first makes the handler run once; exit code 0 is ignored, any
                // other goes to the installation error handler with the app key, title and
                // instance id.
                application.ApplicationClosed -= onApplicationClosed;
                if (args.ExitCode != 0)
                {
                    _appInstallationErrorHandler.HandleError(launchMessage.AppKey, launchMessage.Title, args.ExitCode, launchMessage.AppInstanceId);
                }
            };

            application.ApplicationClosed += onApplicationClosed;
        }
    }
}
