using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.UI.Framework.MainWindow;
using Exception = System.Exception;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    /// <summary>
    /// [Startup Step] Initializes Desktop Shell.
    /// <para>Note! That it is cannot be a part of the single startup step that does many things, because it itself is a dependency of many tool windows. For this step
    /// it is fine to be a part of the pipeline that loads many various data. Because it does not deal with Tool Windows and there is no need to optimize it.</para>
    /// </summary>
   internal sealed class InitializeDesktopShellStep : IStartupStep
    {
        private readonly IDesktopShellMissionControl _desktopShellMissionControl;
        private readonly IWorkspaceClientServiceProvider _workspaceClientServiceProvider;
        private readonly IMainWindowStrategyContext _mainWindowStrategyContext;
        private readonly IToolbarContextWriter _toolbarContextWriter;
        private static readonly ILog Log = LogManager.GetLogger<InitializeDesktopShellStep>();

        public InitializeDesktopShellStep(IDesktopShellMissionControl desktopShellMissionControl, IWorkspaceClientServiceProvider workspaceClientServiceProvider,
            IToolbarContextWriter toolbarContextWriter, IMainWindowStrategyContext mainWindowStrategyContext)
        {
            _desktopShellMissionControl = desktopShellMissionControl;
            _workspaceClientServiceProvider = workspaceClientServiceProvider;
            _toolbarContextWriter = toolbarContextWriter;
            _mainWindowStrategyContext = mainWindowStrategyContext;
        }

        /// <summary>
        /// Any exception from the wait or either initialization is logged and switches the toolbar
        /// to safe mode instead of reaching the caller, so this task never faults.
        /// </summary>
        public async Task Perform(StartupContext startupContext)
        {
            try
            {
                // wait until main window is loaded

                await _mainWindowStrategyContext.WaitUnlock();

                // The workspace client provider is initialized before the desktop shell, and only
                // after the main window wait has finished.
                _workspaceClientServiceProvider.Initialize();
                // ConfigureAwait(false) lets the code after this await, including the catch block,
                // run off the captured context. CancellationToken.None means this initialization
                // cannot be cancelled.
                await _desktopShellMissionControl.Initialize(startupContext.Progress, System.Threading.CancellationToken.None).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // The warning is logged before safe mode is switched on, so the cause is recorded
                // even if the notification throws.
                Log.Warn("SAFE MODE: Failed to initialize Desktop Shell", e);
                _toolbarContextWriter.NotifyToolbarSafeModeOn();
            }
        }

        public string Description => "Loading desktop components";
    }
}
