/*
 * Keeps one launch in flight. LaunchPandora looks the app up under a fixed key and asks the launch
 * service to start it. It stores the task that later yields the launch's error or null.
 * WaitTillPandoraInitialized reads that stored task, so it must run after LaunchPandora has
 * completed.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation;
using Common.Logging;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService
{
    /// <summary>
    /// Starts the Pandora app through the launch service. LaunchPandora returns once the launch
    /// has started; WaitTillPandoraInitialized waits for that launch to finish and throws what it
    /// failed with.
    /// </summary>
    internal class PandoraLauncher : IPandoraLauncher
    {
        private const string PandoraAppKey = "Pandora";
        private static readonly ILog Log = LogManager.GetLogger<PandoraLauncher>();

        private readonly IAppsCache _appsCache;
        private readonly ILaunchService _launchService;
        /// <summary>
        /// Null until a LaunchPandora call has got past its await. Each later call replaces it, so
        /// waiters only ever see the latest launch.
        /// </summary>
        private Task<Exception> _launchCompletion;

        public PandoraLauncher(IAppsCache appsCache, ILaunchService launchService)
        {
            _appsCache = appsCache;
            _launchService = launchService;
        }

        public async Task LaunchPandora()
        {
            Log.Info("Launching Pandora");
            var pandora = _appsCache.GetApp(PandoraAppKey);
            // The await returns once the launch has started. The Task<Exception> it yields is kept
            // unawaited for WaitTillPandoraInitialized. If this call throws, the field keeps its
            // earlier value.
            _launchCompletion = await _launchService.StartAppLaunchWithErrorHandling(pandora, new LaunchParameters(LaunchReferrer.AutoLaunch));
        }

        public async Task WaitTillPandoraInitialized()
        {
            // Read once into a local, so a concurrent LaunchPandora that replaces the field cannot
            // change which task is checked and then awaited.
            var launchCompletion = _launchCompletion;
            if (launchCompletion == null)
            {
                throw new InvalidOperationException("Pandora has not been launched");
            }

            // The launch reports failure as a returned exception rather than a thrown one. Null
            // means it started, and anything else becomes the inner exception below.
            var error = await launchCompletion;
            if (error != null)
            {
                throw new InvalidOperationException("Pandora failed to start", error);
            }
        }
    }
}
