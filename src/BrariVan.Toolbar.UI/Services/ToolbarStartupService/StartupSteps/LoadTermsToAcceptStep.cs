using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.TermsConditions;
using Common.Logging;
using BrariVan.Toolbar.Foundation.UserSettings;
using BrariVan.Toolbar.Model;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    /// <summary>
    /// Startup step that fills the cache of terms and conditions the user has not yet accepted.
    /// </summary>
    public class LoadTermsToAcceptStep : IStartupStep
    {
        private static readonly ILog Log = LogManager.GetLogger<LoadTermsToAcceptStep>();
        private readonly ITermService _termService;

        public LoadTermsToAcceptStep(ITermService termService)
        {
            _termService = termService;
        }

        public async Task Perform(StartupContext startupContext)
        {
            startupContext.ReportProgress(ProgressStatus.CheckingTermConditions);
            try
            {
                // Cache T&Cs
                await _termService.RefreshUnacceptedTermsCache();
            }
            catch (Exception e)
            {
                Log.Error("An error occurred while retrieving T&Cs from Toolbar server.",e);
                // Unlike preferences, a failure here is logged and then rethrown, so it fails this
                // startup step.
                throw;
            }
        }

        public string Description => "Load list of unaccepted term and conditions";
    }
}
