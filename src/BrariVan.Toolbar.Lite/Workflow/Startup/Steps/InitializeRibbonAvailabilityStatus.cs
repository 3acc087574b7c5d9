/*
 * A startup step that sets the ribbon window's availability to Unavailable in the workspace
 * manager. The call is made through TaskHelper.RunOnThreadPool rather than on the caller's thread.
 * The ribbon therefore starts out reported as unavailable, and the step reports no progress
 * status.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace BrariVan.Toolbar.Lite.Workflow.Startup.Steps
{
    internal class InitializeRibbonAvailabilityStatus : IStartUpStep
    {
        private readonly IWorkspaceManager _workspaceManager;

        public InitializeRibbonAvailabilityStatus(IWorkspaceManager workspaceManager)
        {
            _workspaceManager = workspaceManager;
        }

        public Task Perform(ToolbarContext toolbarContext, IWindowContext windowContext)
        {
            return TaskHelper.RunOnThreadPool(() =>
            {
                _workspaceManager.SetRibbonWindowAvailabilityStatus(RibbonWindowAvailabilityStatus.Unavailable);
            });
        }

        public string Description => "Initializing Ribbon Availability Status";

        public IProgressStatus Report => null;
    }
}
