/*
 * Runs the preferences startup step as one stage of startup and keeps its failure from stopping
 * startup. Every exception from it is caught and logged, and Perform then completes normally.
 * Neither the toolbar context nor the window context is used.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.PreferencesService;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Lite.Workflow.Startup.Steps;
using Common.Logging;

namespace BrariVan.Toolbar.Lite.Workflow.Startup.Steps
{
    internal class LoadPreferencesStep : IStartUpStep
    {
        private static readonly ILog Log = LogManager.GetLogger<LoadPreferencesStep>();
        private readonly IPreferencesStartupStep _startupStep;

        /// <summary>
        /// Report is fixed at construction to LoadingPreferences.
        /// </summary>
        public IProgressStatus Report { get; } = ProgressStatus.LoadingPreferences;

        public LoadPreferencesStep(IPreferencesStartupStep startupStep)
        {
            _startupStep = startupStep;
        }

        public async Task Perform(ToolbarContext toolbarContext, IWindowContext windowContext)
        {
            try
            {
                Log.InfoFormat("Loading preferences...");

                // Because the call is awaited inside the try, a faulted task is caught below just
                // like a synchronous throw.
                await _startupStep.Perform();
            }
            catch (Exception e)
            {
                Log.ErrorFormat("Exception during loading preferences", e);
            }
        }

        public string Description => "Loading preferences";
    }
}
