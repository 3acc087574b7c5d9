/*
 * A startup step that prepares the workspace client service provider and then the desktop shell
 * mission control, in that order, awaiting the shell's asynchronous initialization. An exception
 * from either call is logged as a warning and swallowed, so a failed desktop shell does not fail
 * the startup sequence. Description and Report supply the text and progress status shown for the
 * step.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;

namespace BrariVan.Toolbar.Lite.Workflow.Startup.Steps
{
    internal sealed class InitializeDesktopShellStep : IStartUpStep
    {
        private static readonly ILog Log = LogManager.GetLogger<InitializeDesktopShellStep>();

        private readonly IDesktopShellMissionControl _desktopShellMissionControl;
        private readonly IWorkspaceClientServiceProvider _workspaceClientServiceProvider;
        private readonly ILayoutController _layoutController;

        public InitializeDesktopShellStep(
            IDesktopShellMissionControl desktopShellMissionControl,
            IWorkspaceClientServiceProvider workspaceClientServiceProvider,
            ILayoutController layoutController)
        {
            _desktopShellMissionControl = desktopShellMissionControl;
            _workspaceClientServiceProvider = workspaceClientServiceProvider;
            _layoutController = layoutController;
        }

        public async Task Perform(ToolbarContext toolbarContext, IWindowContext windowContext)
        {
            try
            {
                _workspaceClientServiceProvider.Initialize();

                // The shell gets a fresh Progress with no handler attached, so its reports are
                // dropped. It also gets CancellationToken.None and false, so startup cannot cancel
                // this call.
                await _desktopShellMissionControl.Initialize(new Progress<IProgressStatus>(), CancellationToken.None, false);
            }
            catch (Exception ex)
            {
                Log.Warn("Failed to initialize Desktop Shell", ex);
            }
        }

        public string Description => "Loading desktop components";

        public IProgressStatus Report => ProgressStatus.InitializingDesktopShell;
    }
}
