/*
 * Refreshes the term service's cache of unaccepted terms and conditions during startup. Unlike the
 * preferences step, a failure here is logged and then rethrown, so the task returned by Perform
 * faults with the original exception. The toolbar and window contexts passed in are not used.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.TermsConditions;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Lite.Workflow.Startup.Steps;
using Common.Logging;
using BrariVan.Toolbar.Foundation.UserSettings;
using BrariVan.Toolbar.Model;

namespace BrariVan.Toolbar.Lite.Workflow.Startup.Steps
{
    public class LoadTermsToAcceptStep : IStartUpStep
    {
        private static readonly ILog Log = LogManager.GetLogger<LoadTermsToAcceptStep>();
        private readonly ITermService _termService;

        public LoadTermsToAcceptStep(ITermService termService)
        {
            _termService = termService;
        }

        public async Task Perform(ToolbarContext toolbarContext, IWindowContext windowContext)
        {
            try
            {
                // Cache T&Cs
                await _termService.RefreshUnacceptedTermsCache();
            }
            catch (Exception e)
            {
                Log.Error("An error occurred while retrieving T&Cs from Toolbar server.",e);
                // The bare throw rethrows the same exception object with its original stack trace
                // after logging.
                throw;
            }
        }

        public string Description => "Load list of unaccepted term and conditions";
        public IProgressStatus Report => ProgressStatus.CheckingTermConditions;
    }
}
