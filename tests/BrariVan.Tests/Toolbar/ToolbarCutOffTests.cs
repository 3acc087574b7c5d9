/*
 * Drives ToolbarCutOffService.PerformCutOff against recording fakes, then checks which
 * collaborators were called and with what. Service fixes the answer the layout dialog returns
 * before the service is built. The collaborator fakes are fields, and xUnit creates a new class
 * instance per test, so each test starts with clean call records. Args returns one argument array
 * per recorded call, which is why the assertions index into it by parameter position.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Tests.Foundation;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs.LayoutSelection;
using BrariVan.Toolbar.Foundation.UI.Shutdown;
using BrariVan.Toolbar.Foundation.UserSettings;
using BrariVan.Toolbar.Model.RestartService;
using BrariVan.Toolbar.UI.Framework.MainWindow;
using BrariVan.Toolbar.UI.Services.SessionExpiry;
using Xunit;

namespace BrariVan.Tests.Toolbar
{
    // The weekly cut-off: the session ends, the layout dialog's answer decides between a restart
    // with that layout preselected and closing the toolbar, and it happens once per process.
    public class ToolbarCutOffTests
    {
        private readonly ToolbarUpdaterTests.Fake<IRestartToolbarService> _restart = new ToolbarUpdaterTests.Fake<IRestartToolbarService>();
        private readonly ToolbarUpdaterTests.Fake<ILayoutSelectionDialogFactory> _dialog = new ToolbarUpdaterTests.Fake<ILayoutSelectionDialogFactory>();
        private readonly ToolbarUpdaterTests.Fake<IApplicationLaunchSettingProvider> _launchSettings = new ToolbarUpdaterTests.Fake<IApplicationLaunchSettingProvider>();
        private readonly ToolbarUpdaterTests.Fake<IShutdownService> _shutdown = new ToolbarUpdaterTests.Fake<IShutdownService>();
        private readonly ToolbarUpdaterTests.Fake<IToolbarContextWriter> _context = new ToolbarUpdaterTests.Fake<IToolbarContextWriter>();
        private readonly ToolbarUpdaterTests.Fake<IMainWindowService> _mainWindow = new ToolbarUpdaterTests.Fake<IMainWindowService>();
        private readonly ToolbarUpdaterTests.Fake<IWorkspaceManager> _workspace = new ToolbarUpdaterTests.Fake<IWorkspaceManager>();

        /// <summary>
        /// The dialog answer must be set before PerformCutOff runs, since the service chooses its
        /// branch from it. A null result is allowed and is tested below.
        /// </summary>
        private ToolbarCutOffService Service(LayoutSelectionDialogResult dialogResult)
        {
            _dialog.Returns("ShowCutOffDialog", Task.FromResult(dialogResult));
            return new ToolbarCutOffService(_restart.Object, _dialog.Object, _launchSettings.Object,
                null, _shutdown.Object, _context.Object,
                _mainWindow.Object, _workspace.Object);
        }

        [Fact]
        public async Task A_chosen_saved_layout_is_preselected_and_the_toolbar_restarts_after_the_session_ends()
        {
            // A saved-layout answer with id 42 should end the session with InvalidateSession(true)
            // and preselect Saved and id 42 for the next launch. It should then restart rather
            // than shut down.
            var service = Service(new LayoutSelectionDialogResult(LayoutSelectionDialogAction.SelectSavedLayout, "42"));

            await service.PerformCutOff();

            Assert.Equal(new object[] { true }, _context.Args("InvalidateSession").Single());
            Assert.Equal(LayoutSelection.Saved, _launchSettings.Args("PreselectLayoutForNextLaunch").Single()[0]);
            Assert.Equal("42", _launchSettings.Args("PreselectLayoutIdForNextLaunch").Single()[0]);
            var restart = _restart.Args("RestartAsync").Single();
            // Positions 0 and 3 of RestartAsync's arguments carry the reason and the method; the
            // other arguments are not checked.
            Assert.Equal(ShutdownReason.RestartUserChooseOnCutOff, restart[0]);
            Assert.Equal(ShutdownMethod.Execute, restart[3]);
            Assert.Empty(_shutdown.Args("ShutdownWithConfirmationAsync"));
            // The UI is locked while the dialog is up and unlocked afterwards.
            Assert.Equal(new object[] { false, true }, _workspace.Args("SetRunningWindowsEnabledState").Select(a => a[0]));
        }

        [Fact]
        public async Task Closing_the_dialog_shuts_down_without_preselecting_a_layout()
        {
            // Closing the dialog takes the shutdown branch: one confirmation shutdown with the
            // user-chose-on-cut-off reason, and neither a preselection nor a restart.
            var service = Service(new LayoutSelectionDialogResult(LayoutSelectionDialogAction.CloseWindow));

            await service.PerformCutOff();

            Assert.Equal(ShutdownReason.ShutdownUserChooseOnCutOff, _shutdown.Args("ShutdownWithConfirmationAsync").Single()[0]);
            Assert.Empty(_launchSettings.Args("PreselectLayoutForNextLaunch"));
            Assert.Empty(_restart.Args("RestartAsync"));
        }

        [Fact]
        public async Task No_dialog_answer_restarts_with_the_saved_layout()
        {
            // A null result is treated like choosing the saved layout: Saved is preselected and
            // one restart follows, with no layout id asserted.
            var service = Service(null);

            await service.PerformCutOff();

            Assert.Equal(LayoutSelection.Saved, _launchSettings.Args("PreselectLayoutForNextLaunch").Single()[0]);
            Assert.Single(_restart.Args("RestartAsync"));
        }

        [Fact]
        public async Task The_cut_off_happens_once_and_tells_its_listeners_once()
        {
            var service = Service(new LayoutSelectionDialogResult(LayoutSelectionDialogAction.CloseWindow));
            var told = 0;
            // Counts CutOffHappened raises; the handler must fire once even though PerformCutOff
            // is called twice.
            service.CutOffHappened += () => told++;

            await service.PerformCutOff();
            await service.PerformCutOff();

            Assert.Equal(1, told);
            // The second call returns without showing the dialog again or requesting a second
            // shutdown.
            Assert.Single(_dialog.Args("ShowCutOffDialog"));
            Assert.Single(_shutdown.Args("ShutdownWithConfirmationAsync"));
        }
    }
}
