using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.Foundation.Model;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    /// <summary>
    /// Looks at how the previous run ended: when its close was never reported (it crashed or was
    /// killed before sending), reports it now. A failure is logged and startup goes on.
    /// </summary>
    internal sealed class CheckLastExitStatusStep : IStartupStep
    {
        private static readonly ILog Log = LogManager.GetLogger<CheckLastExitStatusStep>();
        private readonly IToolbarLifeTimeService _toolbarLifeTimeService;
        private readonly IMISServiceClient _misServiceClient;

        public CheckLastExitStatusStep(IToolbarLifeTimeService toolbarLifeTimeService, IMISServiceClient misServiceClient)
        {
            _toolbarLifeTimeService = toolbarLifeTimeService;
            _misServiceClient = misServiceClient;
        }

        public string Description => "Check last exit status";

        public async Task Perform(StartupContext startupContext)
        {
            try
            {
                var previous = await _toolbarLifeTimeService.GetPreviousSettings();
                if (previous.SessionId == Guid.Empty || !previous.ShouldReportEvent)
                {
                    return;
                }

                // The settings keep the Foundation enum and MIS takes the DataAccess one; both number
                // their members alike. No recorded reason counts as a crash (0).
                var shutdownReason = (ShutdownReason)(int)previous.ShutdownReason.GetValueOrDefault();
                var gracefully = !previous.Crushed && previous.ShutdownReason.HasValue;
                Log.InfoFormat("Previous session {0} ended unreported ({1}, gracefully: {2}); reporting it", previous.SessionId, shutdownReason, gracefully);
                await _misServiceClient.RegisterPreviousToolbarClosed(previous.SessionId, shutdownReason, gracefully, previous.CloseDate);
            }
            catch (Exception e)
            {
                Log.Warn("Checking the last exit status failed", e);
            }
        }
    }
}
