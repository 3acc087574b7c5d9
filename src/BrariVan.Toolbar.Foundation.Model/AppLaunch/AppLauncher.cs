/*
 * Entry point for launching an app from a message. It refuses during shutdown, lets the
 * default-state service adjust the message, then hands the message to the running-state object for
 * its launchable, which launches the instance.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    internal sealed class AppLauncher : IAppLauncher
    {
        private static readonly ILog Log = LogManager.GetLogger<AppLauncher>();
        private readonly IRunningApplicationRepository _runningApplicationRepository;
        private readonly IToolbarContext _toolbarContext;
        private readonly IDefaultAppStateService _defaultAppStateService;

        public AppLauncher(
            IRunningApplicationRepository runningApplicationRepository,
            IToolbarContext toolbarContext,
            IDefaultAppStateService defaultAppStateService)
        {
            _runningApplicationRepository = runningApplicationRepository;
            _toolbarContext = toolbarContext;
            _defaultAppStateService = defaultAppStateService;
        }

        /// <summary>
        /// Throws for a null message, and throws AppLaunchCancelledException once shutdown has
        /// begun. The shutdown check runs only at entry, so a shutdown that starts later is not
        /// seen here.
        /// </summary>
        public async Task<IRunningApplication> LaunchAsync(ILaunchMessage launchMessage, CancellationToken cancellationToken)
        {
            Argument.RequireNotNull(launchMessage, "launchMessage");
            if (_toolbarContext.IsShuttingDown)
            {
                throw new AppLaunchCancelledException("Toolbar is shutting down");
            }
            Log.DebugFormat("Launching app \"{0}\"", launchMessage.Name);
            // The adjusted message replaces the original, so the launchable and every later use
            // are taken from it.
            launchMessage = await _defaultAppStateService.ApplyDefaultStateIfRequired(launchMessage).ConfigureAwait(false);
            // Get-or-create means repeated launches of the same launchable go through one
            // running-state object, which performs the instance launch with the caller's token.
            return await _runningApplicationRepository.GetOrCreateApplicationRunningState(launchMessage.Launchable).LaunchInstance(launchMessage, cancellationToken).ConfigureAwait(false);
        }
    }
}
