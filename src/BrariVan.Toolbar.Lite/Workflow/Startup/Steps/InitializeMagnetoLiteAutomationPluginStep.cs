/*
 * A startup step that hands the toolbar context to the automation warm-up service and returns that
 * service's task as is, so any failure it carries reaches the startup sequence. It reports no
 * progress status.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Magneto.Automation.Contracts.Services;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;

namespace BrariVan.Toolbar.Lite.Workflow.Startup.Steps
{
    public class InitializeMagnetoLiteAutomationPluginStep : IStartUpStep
    {
        private readonly IMagnetoAutomationWarmUpService _magnetoAutomationWarmUpService;

        public InitializeMagnetoLiteAutomationPluginStep(IMagnetoAutomationWarmUpService magnetoAutomationWarmUpService)
        {
            // A null service is rejected at construction, so Perform never calls through a null
            // reference.
            if (magnetoAutomationWarmUpService == null)
            {
                throw new ArgumentNullException(nameof(magnetoAutomationWarmUpService));
            }

            _magnetoAutomationWarmUpService = magnetoAutomationWarmUpService;
        }

        public Task Perform(ToolbarContext toolbarContext, IWindowContext windowContext)
        {
            return _magnetoAutomationWarmUpService.InitializeAutomation(toolbarContext);
        }

        public string Description => "Launching AutomationEntryPoint if it is exists";
        /// <summary>
        /// A null Report means this step supplies no progress status of its own.
        /// </summary>
        public IProgressStatus Report => null;
    }
}
