/*
 * Passes the startup context's toolbar context to the automation warm-up service. This step has no
 * try/catch or safe-mode fallback.
 */
using System.Threading.Tasks;
using BrariVan.Magneto.Automation.Contracts.Services;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    /// <summary>
    /// [Startup Step] Initializes MagnetoAutomationPlugin.
    /// </summary>
    internal class InitializeMagnetoAutomationPluginStep : IStartupStep
    {
        private readonly IMagnetoAutomationWarmUpService _magnetoAutomationWarmUpService;

        public InitializeMagnetoAutomationPluginStep(IMagnetoAutomationWarmUpService magnetoAutomationWarmUpService)
        {
            _magnetoAutomationWarmUpService = magnetoAutomationWarmUpService;
        }

        public Task Perform(StartupContext startupContext)
        {
            IToolbarContext toolbarContext = startupContext.ToolbarContext;
            // The service's task is returned as is, without awaiting or wrapping. Its completion
            // and any exception therefore reach whoever awaits Perform unchanged.
            return _magnetoAutomationWarmUpService.InitializeAutomation(toolbarContext);
        }

        public string Description => "Launching AutomationEntryPoint if it is exists";
    }
}
