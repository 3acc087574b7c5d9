/*
 * Asks the user to confirm any general terms and conditions not yet accepted during startup. A
 * rejection aborts startup with a StartupInterruptedException that carries the matching
 * ShutdownReason.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.TermsConditions;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Startup;
using BrariVan.Toolbar.Foundation.UserSettings;

namespace BrariVan.Toolbar.Lite.Workflow.Startup.Steps
{
    internal class CheckGeneralTermsStep : IStartUpStep
    {
        private readonly ITermConfirmationService _termConfirmationService;

        public CheckGeneralTermsStep(ITermConfirmationService termConfirmationService)
        {
            _termConfirmationService = termConfirmationService;
        }

        public async Task Perform(ToolbarContext toolbarContext, IWindowContext windowContext)
        {
            // A new PerfMonitor is passed here rather than the one used by the startup workflow,
            // so this call's timing is kept separate from the startup report.
            var accepted = await _termConfirmationService.AskConfirmationForUnacceptedGeneralTerms(new PerfMonitor(), windowContext);
            if (!accepted)
            {
                // Throwing, rather than returning, is how this step stops the rest of startup
                // after a rejection.
                throw new StartupInterruptedException("General T&C rejected.", ShutdownReason.ShutdownOnUserRejectionOfGeneralTermsAndConditionsOnStartup);
            }
        }

        public string Description => string.Format("Check general term and conditions");
        public IProgressStatus Report => ProgressStatus.CheckingTermConditions;
    }
}
