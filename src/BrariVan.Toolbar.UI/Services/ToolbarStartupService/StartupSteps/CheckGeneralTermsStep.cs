/*
 * Startup step that reports the terms-checking progress status and asks the term confirmation
 * service to confirm any unaccepted general terms, passing the perf monitor and the splash
 * screen's window context.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.TermsConditions;
using BrariVan.Toolbar.Foundation.UI.Startup;
using BrariVan.Toolbar.Foundation.UserSettings;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    /// <summary>
    /// Stops startup when the user declines the general terms, using
    /// ShutdownReason.ShutdownOnUserRejectionOfGeneralTermsAndConditionsOnStartup.
    /// </summary>
    internal class CheckGeneralTermsStep : IStartupStep
    {
        private readonly ITermConfirmationService _termConfirmationService;

        public CheckGeneralTermsStep(ITermConfirmationService termConfirmationService)
        {
            _termConfirmationService = termConfirmationService;
        }

        public async Task Perform(StartupContext startupContext)
        {
            startupContext.ReportProgress(ProgressStatus.CheckingTermConditions);
            // A false result is the only path to the interruption below; exceptions thrown by the
            // service propagate as they are.
            bool accepted = await _termConfirmationService.AskConfirmationForUnacceptedGeneralTerms(
                startupContext.StartupPerfMonitor,
                startupContext.SplashScreen.WindowContext);
            if (!accepted)
            {
                throw new StartupInterruptedException("General T&C rejected.", ShutdownReason.ShutdownOnUserRejectionOfGeneralTermsAndConditionsOnStartup);
            }
        }

        public string Description => "Check general term and conditions";
    }
}
