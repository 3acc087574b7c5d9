/*
 * Shows a splash screen with progress, loads the last saved toolbar settings and login name into a
 * shared startup context, and then performs each startup step on that context. Each step's Lazy
 * value is created only when its turn comes. The perf monitor records every step and logs its
 * report after the loop, so an exception from a startup step propagates and skips the report and
 * all post-startup steps. Post-startup steps share the same context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac.Features.Metadata;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Settings;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.SplashScreen.Progress;
using BrariVan.Toolbar.Foundation.UI.Startup;
using BrariVan.Toolbar.Foundation.UserSettings;
using ToolbarContextClass = BrariVan.Toolbar.Foundation.ToolbarContext.ToolbarContext;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService
{
    /// <summary>
    /// Runs the startup steps in ExecutionOrder behind the splash screen, which shows their progress
    /// and closes when they end, then the post-startup steps in theirs. A failing startup step ends
    /// the start (the bootstrapper reports it); a failing post-startup step is logged and the others
    /// still run, as the toolbar is up by then.
    /// </summary>
    public class ApplicationStartup : IApplicationStartup
    {
        private static readonly ILog Log = LogManager.GetLogger<ApplicationStartup>();

        private readonly IEnumerable<Meta<Lazy<IStartupStep>, StartupStepMetaData>> _startupSteps;
        private readonly IEnumerable<Meta<Lazy<IPostStartupStep>, StartupStepMetaData>> _postStartupSteps;
        private readonly ISplashScreenService _splashScreenService;
        private readonly ISplashScreenProgressViewModelFactory _progressViewModelFactory;
        private readonly ISettingsProvider _settingsProvider;

        /// <summary>
        /// Every dependency except the step lists may be null. The settings provider defaults to
        /// null, and the splash service and progress factory are accessed with null-conditional
        /// calls.
        /// </summary>
        public ApplicationStartup(
            IEnumerable<Meta<Lazy<IStartupStep>, StartupStepMetaData>> startupSteps,
            IEnumerable<Meta<Lazy<IPostStartupStep>, StartupStepMetaData>> postStartupSteps,
            ISplashScreenService splashScreenService,
            ISplashScreenProgressViewModelFactory progressViewModelFactory,
            ISettingsProvider settingsProvider = null)
        {
            _startupSteps = startupSteps;
            _postStartupSteps = postStartupSteps;
            _splashScreenService = splashScreenService;
            _progressViewModelFactory = progressViewModelFactory;
            _settingsProvider = settingsProvider;
        }

        public async Task StartAsync(ToolbarContextClass toolbarContext, PerfMonitor startupPerfMonitor)
        {
            // Without a factory, progress is null. The splash service and StartupContext then
            // receive null.
            var progress = _progressViewModelFactory?.CreateToolbarStartupProgress();
            var splashScreen = _splashScreenService?.ShowSplashScreen(progress);
            startupPerfMonitor.RecordStep("Show splash screen");
            var startupContext = new StartupContext(toolbarContext, startupPerfMonitor, splashScreen, progress);
            if (_settingsProvider != null)
            {
                // When no settings provider is given, LastToolbarSettings and LastLoginName stay
                // unset on the context.
                startupContext.LastToolbarSettings = _settingsProvider.GetSettings<ToolbarSettings>();
                // ToolbarAuthenticationService saves the login here once a session is established.
                startupContext.LastLoginName = startupContext.LastToolbarSettings.LastUserName;
            }

            try
            {
                // OrderBy is stable, so steps with equal ExecutionOrder keep the order in which
                // they were supplied.
                foreach (var step in _startupSteps.OrderBy(s => s.Metadata.ExecutionOrder))
                {
                    // The step is constructed here, after earlier steps have run, so its
                    // construction can depend on what those steps set up.
                    var startupStep = step.Value.Value;
                    Log.InfoFormat("Performing startup step: {0}.", startupStep.GetType().Name);
                    await startupStep.Perform(startupContext);
                    // The recorded name is the step's Description, or its type name when
                    // Description is null.
                    startupPerfMonitor.RecordStep(startupStep.Description ?? startupStep.GetType().Name);
                }
            }
            finally
            {
                // The splash screen is closed even when a step throws. The exception still
                // propagates afterwards.
                splashScreen?.Dispose();
            }

            // Reached only when every startup step succeeded.
            startupPerfMonitor.LogStartupInstrumentationReport("Toolbar");

            foreach (var step in _postStartupSteps.OrderBy(s => s.Metadata.ExecutionOrder))
            {
                // Declared outside the try block so the catch can name the step. It is still null
                // there if creating the Lazy value threw, which gives "(not created)".
                IPostStartupStep postStartupStep = null;
                try
                {
                    postStartupStep = step.Value.Value;
                    // Post-startup steps are awaited one at a time in ExecutionOrder. Each failure
                    // is caught, so the next step still runs.
                    await postStartupStep.Perform(startupContext);
                }
                catch (Exception e)
                {
                    Log.Error($"Post-startup step {postStartupStep?.GetType().Name ?? "(not created)"} failed.", e);
                }
            }
        }
    }
}
