/*
 * Starts a web browser engine host from an installed package and reports its launch events. Start
 * passes RunHostApplication to the subprocess creator, which supplies a completion marker and
 * waits for the host to signal it has initialized; an AppLaunchCancelledException is turned into
 * an OperationCanceledException. RunHostApplication resolves the host app and the package location
 * for the version alias, installs or updates that package, and builds arguments, a launch message
 * and environment variables. It then starts the executable from the installed package. One
 * listener receives launching, then launched or failed, and later closed when the process exits.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.DotNet;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.EnvironmentVariables;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchEvents;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using BrariVan.Toolbar.Foundation.Model.Packages;
using BrariVan.Toolbar.Foundation.Processes;

namespace BrariVan.Toolbar.WebApps
{
    /// <summary>
    /// Installs or updates the host package, then starts it and reports launching, launched, failed
    /// and closed events for the host.
    /// </summary>
    internal sealed class WebBrowserHostPackageLaunchStrategy : IWebBrowserHostPackageLaunchStrategy
    {
        /// <summary>
        /// The delegate is called on each RunHostApplication call, so the host app service is
        /// obtained per launch rather than at construction.
        /// </summary>
        private readonly Func<IGetWebBrowserHostAppService> _getWebBrowserEngineAppServiceFactory;
        private readonly IPackageManager _packageManager;
        private readonly ISubProcessCreator _subProcessCreator;
        private readonly IWebBrowserHostLaunchParametersProvider _webBrowserHostLaunchParametersProvider;
        private readonly IInteropEnvironmentVariablesProvider _environmentVariablesProvider;
        private readonly IPackageLocationService _packageLocationService;
        private readonly IDotNetAppLaunchMessageFactory _dotNetAppLaunchMessageFactory;
        /// <summary>
        /// Every launch event for the host goes to this one listener: launching, launched, launch
        /// failed and closed.
        /// </summary>
        private readonly IAppLaunchEventListener _reporter;
        private readonly IOutProcRunningApplicationFactory _outProcRunningApplicationFactory;

        private static readonly ILog Log = LogManager.GetLogger<WebBrowserHostPackageLaunchStrategy>();


        public WebBrowserHostPackageLaunchStrategy(Func<IGetWebBrowserHostAppService> getWebBrowserEngineAppServiceFactory,
                                                   ISubProcessCreator subProcessCreator,
                                                   IPackageManager packageManager,
                                                   IWebBrowserHostLaunchParametersProvider webBrowserHostLaunchParametersProvider,
                                                   IInteropEnvironmentVariablesProvider environmentVariablesProvider,
                                                   IPackageLocationService packageLocationService,
                                                   IDotNetAppLaunchMessageFactory dotNetAppLaunchMessageFactory,
                                                   IAppLaunchEventListener reporter,
                                                   IOutProcRunningApplicationFactory outProcRunningApplicationFactory)
        {
            _getWebBrowserEngineAppServiceFactory = getWebBrowserEngineAppServiceFactory;
            _subProcessCreator = subProcessCreator;
            _packageManager = packageManager;
            _webBrowserHostLaunchParametersProvider = webBrowserHostLaunchParametersProvider;
            _environmentVariablesProvider = environmentVariablesProvider;
            _packageLocationService = packageLocationService;
            _dotNetAppLaunchMessageFactory = dotNetAppLaunchMessageFactory;
            _reporter = reporter;
            _outProcRunningApplicationFactory = outProcRunningApplicationFactory;
        }

        public async Task<IProcess> Start(BrowserEngineDescriptor engineDescriptor, IProgress<IProgressStatus> progress, CancellationToken cancellationToken)
        {
            try
            {
                Log.InfoFormat("Starting web browser engine host {{{0}}}", engineDescriptor);
                // The subprocess creator supplies a completion marker, which the host receives as
                // /WaitHandler so it can signal when it has initialized.
                var result = await _subProcessCreator.CreateAndWaitForInitialize(
                    completionMarker => RunHostApplication(engineDescriptor, progress, cancellationToken, completionMarker)).ConfigureAwait(false);
                Log.InfoFormat("Started web browser engine host {{{0}}}", engineDescriptor);
                return result;
            }
            catch (AppLaunchCancelledException e)
            {
                // Only this exception type is translated, and it is kept as the inner exception;
                // any other failure reaches the caller unchanged.
                throw new OperationCanceledException("Web browser engine host launch cancelled", e);
            }
        }

        private async Task<IProcess> RunHostApplication(BrowserEngineDescriptor engineDescriptor, IProgress<IProgressStatus> progress, CancellationToken cancellationToken, string completionMarker)
        {
            // The installer gets the decorated progress, not the caller's progress directly.
            var packageProgress = new WebBrowserHostPackageInstallProgressDecorator(progress);
            var hostApp = _getWebBrowserEngineAppServiceFactory().GetEngineHostApp(engineDescriptor.Type);
            // The location is chosen by the requested version alias; its executable name and
            // custom parameters are used below, while the start itself runs on the package
            // returned by the install step.
            IPackageLocation aliasPackage = _packageLocationService.GetPackageLocation(hostApp, engineDescriptor.VersionAlias);

            // Install or update must finish before the arguments are built and the process
            // started; the returned package is the one that gets started.
            var installedPackage = await _packageManager.InstallOrUpdatePackage(hostApp, aliasPackage, packageProgress, cancellationToken).ConfigureAwait(false);
            // The callback sets /WaitHandler to the marker, and the alias location's custom
            // parameters are passed along with it.
            var args = await _webBrowserHostLaunchParametersProvider.CreateCommandLineArguments(engineDescriptor,
                parameters => parameters["/WaitHandler"] = completionMarker, aliasPackage.CustomParameters);
            // The launch parameters record Toolbar as the referrer and carry the version alias;
            // the message built from them identifies this launch in every report.
            var startInfo = new LaunchParameters(LaunchReferrer.Toolbar, null, engineDescriptor.VersionAlias);

            var launchMessage = _dotNetAppLaunchMessageFactory.Create(hostApp, startInfo);
            var environmentVariables = new Dictionary<string, string>();
            // Environment variables are derived from the launch message, so the message has to
            // exist first.
            await _environmentVariablesProvider.PopulateEnvironmentVariables(launchMessage, environmentVariables);
            // Declared outside the try so the exit watch below can use it; the catch always
            // rethrows, so it is assigned whenever execution gets past the try.
            IProcess process;

            // The name comes from the alias location, not from the installed package that runs it.
            var executableName = aliasPackage.ExecutableName;
            try
            {
                // ReportLaunching happens before the start, so any failure after it, including in
                // Create, gets a matching ReportLaunchFailed.
                _reporter.ReportLaunching(launchMessage);
                process =
                    await
                        installedPackage.StartAsync(executableName, args, null, environmentVariables)
                                 .ConfigureAwait(false);
                // The running application pairs the process with its launch message for the
                // launched report.
                var runningApplication = _outProcRunningApplicationFactory.Create(process, launchMessage);
                _reporter.ReportLaunched(launchMessage, runningApplication);
            }
            catch (Exception e)
            {
                // Failures before ReportLaunching, such as in install, argument building or
                // environment variables, propagate without this report.
                _reporter.ReportLaunchFailed(launchMessage, e);
                // A bare throw keeps the original exception and stack trace for the caller.
                throw;
            }

            // Not awaited; ReportClosed fires when the host exits, after this method has already
            // returned the process.
            TaskHelper.IgnoreAwait(process.WaitForExit().ContinueWith(existedTask =>
            {
                // Passes the value produced by WaitForExit, with AppClosingReason.No as the
                // reason.
                _reporter.ReportClosed(launchMessage, existedTask.Result, AppClosingReason.No);
            }));
            // The process is returned once started; Start then waits on the completion marker
            // until the host signals it has initialized.
            return process;
        }
    }
}
