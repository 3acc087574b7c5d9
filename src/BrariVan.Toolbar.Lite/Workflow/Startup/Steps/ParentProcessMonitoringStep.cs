/*
 * Starts parent-process monitoring during startup by running InitializeParentProcessMonitoring on
 * the thread pool instead of on the calling thread. The scheduled work is awaited through
 * TaskHelper.LogAndIgnoreExceptions, which is given this class's Log and an error message. The
 * toolbar and window contexts are not used, and Report is null.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Lite.Workflow.Startup.Steps;
using Common.Logging;
using BrariVan.Toolbar.Foundation.UserSettings;
using BrariVan.Toolbar.Lite.Services;

namespace BrariVan.Toolbar.Lite.Workflow.Startup.Steps
{
    internal sealed class ParentProcessMonitoringStep : IStartUpStep
    {
        private static readonly ILog Log = LogManager.GetLogger<ParentProcessMonitoringStep>();
        private readonly IParentProcessMonitoringService _parentProcessMonitoringService;


        public ParentProcessMonitoringStep(IParentProcessMonitoringService parentProcessMonitoringService)
        {
            _parentProcessMonitoringService = parentProcessMonitoringService;
        }


        public async Task Perform(ToolbarContext toolbarContext, IWindowContext windowContext)
        {
            await TaskHelper
                .LogAndIgnoreExceptions(
                    TaskHelper.ScheduleOnThreadPool(() => { _parentProcessMonitoringService.InitializeParentProcessMonitoring(); })
                    , Log
                    , "Exception during initialization of parent process monitoring");
        }

        public string Description => "Configure running application monitoring";
        public IProgressStatus Report => null;
    }
}
