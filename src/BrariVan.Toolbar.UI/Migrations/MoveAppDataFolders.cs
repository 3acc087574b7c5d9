/*
 * Relocates legacy "Apps" data folders into per-user app data directories, as a one-time migration
 * run at startup after local settings are loaded. Perform first handles the "Apps" folder directly
 * under the user settings directory and assigns it to the last signed-in user. It then scans the
 * directories of the settings directory and assigns any "Apps" folder inside one to the user named
 * by that directory. Every move goes through MoveToPerUserAppDataDir, which logs failures and
 * swallows them, so one failed move does not stop the rest.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.UI.Services;
using BrariVan.Toolbar.UI.Services.ToolbarMigrationService;
using BrariVan.Toolbar.UI.Services.ToolbarStartupService;

namespace BrariVan.Toolbar.UI.Migrations
{
    [Migration("MoveAppDataFolders", MigrationStep.StartupAfterLocalSettingsLoaded, MigrationOccurrence.Once, MigrationErrorTolerance.MarkAsCompletedOnException)]
    internal class MoveAppDataFolders : IAsyncMigration
    {
        private static readonly ILog Log = LogManager.GetLogger<MoveAppDataFolders>();

        private readonly IToolbarDirectoriesProvider _directoriesProvider;
        private readonly IFileSystem _fileSystem;

        public MoveAppDataFolders(IToolbarDirectoriesProvider directoriesProvider, IFileSystem fileSystem)
        {
            _directoriesProvider = directoriesProvider;
            _fileSystem = fileSystem;
        }

        public Task Perform(StartupContext startupContext)
        {
            var userSettingsDir = _directoriesProvider.UserSettingsDirectory;

            MoveAppDataForPrimaryAccount(startupContext, userSettingsDir);

            MoveAppDataForSecondaryAccounts(userSettingsDir);

            return TaskHelper.CompletedTask;
        }

        private void MoveAppDataForPrimaryAccount(StartupContext startupContext, string userSettingsDir)
        {
            var legacyAppDataDir = Path.Combine(userSettingsDir, "Apps");
            Log.Info($"Legacy app data folder '{legacyAppDataDir}'");

            if (!_fileSystem.DirectoryExists(legacyAppDataDir))
            {
                Log.Info("Legacy app data folder doesn't exist");
                return;
            }

            var lastToolbarSettings = startupContext.LastToolbarSettings;

            var userName = lastToolbarSettings.LastUserName;
            // With no known last user, the top-level folder is left in place; secondary accounts
            // are still processed afterwards.
            if (string.IsNullOrEmpty(userName))
            {
                Log.InfoFormat("Cannot migrate app data since last user is unknown");
                return;
            }

            MoveToPerUserAppDataDir(legacyAppDataDir, userName);
        }

        private void MoveAppDataForSecondaryAccounts(string userSettingsDir)
        {
            // Each directory's own name is taken as the user name, e.g. settings\bob\Apps is moved
            // to bob's per-user app data location.
            var userNameDirInfos = _fileSystem.GetDirectoryInfos(userSettingsDir);

            foreach (var userNameInfo in userNameDirInfos)
            {
                // Matches only a direct child named "Apps"; FirstOrDefault yields null when the
                // directory has none.
                var appDataDir = userNameInfo.EnumerateDirectories("Apps").FirstOrDefault();

                if (appDataDir != null)
                {
                    var userName = userNameInfo.Name;

                    MoveToPerUserAppDataDir(appDataDir.FullName, userName);
                }
            }
        }

        private void MoveToPerUserAppDataDir(string legacyAppDataDir, string userName)
        {
            try
            {
                // Only the parent of the path returned for the fixed key "appKey" is used, so the
                // whole legacy folder becomes the directory that holds the user's per-app folders.
                var appDataDir = Directory.GetParent(_directoriesProvider.GetAppDataDirectory(userName, "appKey")).FullName;

                _fileSystem.MoveDirectory(legacyAppDataDir, appDataDir);
            }
            catch (Exception e)
            {
                // A warning rather than a rethrow lets the loop over secondary accounts continue.
                Log.Warn($"Failed to move {legacyAppDataDir} to {userName}", e);
            }
        }
    }
}
