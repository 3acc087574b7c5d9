/*
 * Moves cache files that sit flat in the shared user settings directory into per-user locations
 * for the last signed-in user, as a one-time migration run at startup after local settings are
 * loaded. Perform reads the last user name from the startup context, then runs a fixed sequence of
 * move and delete steps. Each step goes through WrapSafe, so an exception in one step is logged
 * and the remaining steps still run. Named single files move only when their destination does not
 * exist yet, while mask-matched files are moved in bulk into the folder that holds the user's
 * MyApps cache.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.UI.Services;
using BrariVan.Toolbar.UI.Services.ToolbarMigrationService;
using BrariVan.Toolbar.UI.Services.ToolbarStartupService;

namespace BrariVan.Toolbar.UI.Migrations
{
    [Migration("MakeCachesPerClient", MigrationStep.StartupAfterLocalSettingsLoaded, MigrationOccurrence.Once, MigrationErrorTolerance.MarkAsCompletedOnException)]
    internal class MakeCachesPerClient : IAsyncMigration
    {
        private static readonly ILog Log = LogManager.GetLogger<MakeCachesPerClient>();

        private readonly IToolbarDirectoriesProvider _directoriesProvider;
        private readonly IFileSystem _fileSystem;

        public MakeCachesPerClient(IToolbarDirectoriesProvider directoriesProvider, IFileSystem fileSystem)
        {
            _directoriesProvider = directoriesProvider;
            _fileSystem = fileSystem;
        }

        public Task Perform(StartupContext startupContext)
        {
            var lastToolbarSettings = startupContext.LastToolbarSettings;

            var userName = lastToolbarSettings.LastUserName;
            // A null or empty name leaves no destination, so every step is skipped and the old
            // files stay where they are.
            if (string.IsNullOrEmpty(userName))
            {
                Log.InfoFormat("Cannot migrate app caches since last user is unknown");
                return TaskHelper.CompletedTask;
            }

            var userSettingsDir = _directoriesProvider.UserSettingsDirectory;

            // The target folder for the mask-based moves is the parent directory of this user's
            // MyApps cache file path.
            var perUserDir = Path.GetDirectoryName(_directoriesProvider.GetMyAppsCacheFilePath(userName));

            WrapSafe(() => MoveMyAppsCache(userSettingsDir, userName), "Moving MyApps cache");

            WrapSafe(() => MoveFiles(userSettingsDir, "App_*.json", perUserDir), "Moving per app caches");

            WrapSafe(() => RemoveIsToolbarEntitledCache(userSettingsDir), "Remove IsToolbarEntitled Cache");

            // This must run before the removal step below: that step deletes every remaining
            // Entitlements_*.json, which would include this user's caches if they had not been
            // moved out first.
            WrapSafe(() => MoveEntitlementsCaches(userSettingsDir, userName), "Moving entitlements caches");

            // What is left at this point belongs to other user names, since the current user's
            // entitlement files were just moved.
            WrapSafe(() => RemoveEntitlementsCaches(userSettingsDir), "Remove the rest of entitlements caches");

            WrapSafe(() => MovePreferencesCache(userSettingsDir, userName), "Moving Preferences cache");

            WrapSafe(() => MovePreferencesUpdates(userSettingsDir, userName), "Moving Preferences updates");

            WrapSafe(() => MoveFiles(userSettingsDir, "Terms*.json", perUserDir), "Moving terms caches");

            WrapSafe(() => MoveFiles(userSettingsDir, "ClientDiagnosticsConfig*.json", perUserDir), "Moving client diagnostics caches");

            return TaskHelper.CompletedTask;
        }

        /// <summary>
        /// The step description is logged before running and again with the exception on failure;
        /// the exception is swallowed, so Perform does not see errors from any step.
        /// </summary>
        private void WrapSafe(Action action, string comment)
        {
            try
            {
                Log.InfoFormat(comment);
                action.Invoke();
            }
            catch (Exception e)
            {
                Log.Error(comment, e);
            }
        }

        private void MoveMyAppsCache(string fromDir, string toUserName)
        {
            var fromPath = Path.Combine(fromDir, "MyApps.json");

            var toPath = _directoriesProvider.GetMyAppsCacheFilePath(toUserName);

            MoveCache(fromPath, toPath);
        }

        private void MovePreferencesCache(string fromDir, string toUserName)
        {
            var fromPath = Path.Combine(fromDir, "Preferences.json");

            var toPath = _directoriesProvider.GetPreferencesCacheFilePath(toUserName, null);

            MoveCache(fromPath, toPath);
        }

        private void MovePreferencesUpdates(string fromDir, string toUserName)
        {
            var fromPath = Path.Combine(fromDir, "PreferencesUpdates.json");

            var toPath = _directoriesProvider.GetPreferencesUpdatesFilePath(toUserName);

            MoveCache(fromPath, toPath);
        }

        private void MoveFiles(string fromDir, string mask, string toDir)
        {
            // Only the top level of the settings directory is searched, so files in per-user
            // subfolders are not picked up.
            var files = _fileSystem.EnumerateFiles(fromDir, mask, SearchOption.TopDirectoryOnly);

            _fileSystem.MoveFilesAndDirectories(files, toDir);
        }

        private void MoveEntitlementsCaches(string fromDir, string toUserName)
        {
            // Only files carrying the current user's name in their prefix are moved; the app code
            // is recovered from the rest of the file name.
            var prefix = $"Entitlements_{toUserName}_";
            var mask = prefix + "*.json";

            var files = _fileSystem.EnumerateFiles(fromDir, mask, SearchOption.TopDirectoryOnly);

            foreach (var file in files)
            {
                var name = Path.GetFileName(file);
                if (name != null)
                {
                    // Strips the prefix and the extension, e.g. prefix "Entitlements_bob_" (17
                    // chars) and "Entitlements_bob_XYZ.json" (25 chars) give Substring(17, 25 - 17
                    // - 5) = "XYZ".
                    var appCode = name.Substring(prefix.Length, name.Length - prefix.Length - ".json".Length);

                    var toPath = _directoriesProvider.GetEntitlementsCacheFilePath(toUserName, appCode);

                    // Unlike MoveCache, an existing per-user entitlement cache is overwritten
                    // here.
                    _fileSystem.MoveFile(file, toPath, true);
                }
            }
        }

        private void RemoveIsToolbarEntitledCache(string fromDir)
        {
            RemoveFiles(fromDir, "Entitlement_*.txt");
        }

        private void RemoveFiles(string fromDir, string mask)
        {
            var files = _fileSystem.EnumerateFiles(fromDir, mask, SearchOption.TopDirectoryOnly);

            foreach (var file in files)
            {
                _fileSystem.DeleteFileSafe(file);
            }
        }

        private void RemoveEntitlementsCaches(string fromDir)
        {
            RemoveFiles(fromDir, "Entitlements_*.json");
        }

        private void MoveCache(string fromPath, string toPath)
        {
            // If the source is missing there is nothing to migrate; if the destination already
            // exists it is kept and the legacy file stays in the settings directory.
            if (_fileSystem.FileExists(fromPath))
            {
                if (!_fileSystem.FileExists(toPath))
                {
                    _fileSystem.MoveFile(fromPath, toPath, true);
                }
            }
        }
    }
}
