/*
 * Test migration that runs once ever in the step after local settings load, showing an install
 * message only when the RunTestMigration environment variable equals "true". Its Uninstall method
 * shows an uninstall message under the same condition and, if the primary button is chosen, throws
 * an exception on the thread pool.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;
using BrariVan.Toolbar.UI.Services.ToolbarStartupService;

namespace BrariVan.Toolbar.UI.Services.ToolbarMigrationService.Migrations
{
    [Migration("TestToolbarMigration", MigrationStep.StartupAfterLocalSettingsLoaded)]
    public class InstallTestMigration : IMigration
    {
        private readonly IEnvironmentalVariableProvider _environmentalVariableProvider;
        private readonly IUserMessageService _userMessageService;

        public InstallTestMigration(IEnvironmentalVariableProvider environmentalVariableProvider, IUserMessageService userMessageService)
        {
            _environmentalVariableProvider = environmentalVariableProvider;
            _userMessageService = userMessageService;
        }

        private bool ShouldRun()
        {
            return _environmentalVariableProvider.GetEnvironmentVariable("RunTestMigration") == "true";
        }

        public void Perform(StartupContext startupContext)
        {
            // Returning early still counts as success, so the migration is logged and will not run
            // again even if the variable is set later.
            if (ShouldRun() == false)
            {
                return;
            }

            // The message is not awaited, so Perform returns at once and the migration is recorded
            // without waiting for the user.
            TaskHelper.IgnoreAwait(_userMessageService.Show(UserMessageType.TestMigrationInstallMessage));
        }

        public async Task Uninstall()
        {
            if (ShouldRun() == false)
            {
                return;
            }

            var result = await _userMessageService.Show(UserMessageType.TestMigrationUninstallMessage);
            if (result == PopupResult.PrimaryButton)
            {
                await TaskHelper.ScheduleOnThreadPool(
                    () =>
                    {
                        throw new ApplicationException("Migration uninstall failed!");
                    });
            }
        }
    }
}
