/*
 * Builds the file and folder paths the toolbar uses, working each one out again on every call. The
 * path service supplies the execution directory and the directories beside it. User names, app
 * keys, locations and domain names are escaped through the path service before they become path
 * segments. Fixed file names, suffixes, versions and browser host aliases are combined as given.
 * Per-user files sit under UserSettings/<escaped user>, app packages under Apps/<escaped
 * alias>/<escaped location>/<version>, and host executables in the execution directory itself.
 */
using System;
using System.IO;
using BrariVan.Toolbar.Foundation.IO;

namespace BrariVan.Toolbar.Foundation
{
    /// <summary>
    /// Keeps ToolbarAutofacModule's scan from registering this type, which its Provider suffix
    /// would otherwise bring in; it has to be registered by hand.
    /// </summary>
    [ManualRegistration]
    public class ToolbarDirectoriesProvider : IToolbarDirectoriesProvider, ISettingDirectoryProvider
    {
        private readonly IPathService _pathService;
        private readonly IEntryAssemblyProvider _entryAssemblyProvider;
        /// <summary>
        /// Shared by NewExecutionDirectory and IsRunningFromNewInstallationDirectory, so the path
        /// that is built and the later name check agree.
        /// </summary>
        private const string NewDirectoryName = "New";

        public ToolbarDirectoriesProvider(IPathService pathService, IEntryAssemblyProvider entryAssemblyProvider)
        {
            Argument.RequireNotNull(pathService, "pathService");
            _pathService = pathService;
            // entryAssemblyProvider is used only by ExecutableFileName.
            _entryAssemblyProvider = entryAssemblyProvider;
        }

        /// <summary>
        /// Read from the path service on every access, so nothing here is cached.
        /// </summary>
        public string ExecutionDirectory => _pathService.GetExecutionDirectoryPath();

        public string DefaultExecutionDirectory => GetExecutionDirectorySiblingDirectory("Current");

        public string NewExecutionDirectory => GetExecutionDirectorySiblingDirectory(NewDirectoryName);

        public string RootTempDirectory => _pathService.GetRootTempDirectoryPath();

        public string GetUniqueTempDirectoryPath()
        {
            return _pathService.GetUniqueTempDirectoryPath();
        }

        public string RootLogDirectory => GetExecutionDirectorySiblingDirectory("Logs");

        public string LogsArchiveDirectory => GetExecutionDirectorySiblingDirectory("LogsArchive");

        public string LayoutsArchiveDirectory => GetExecutionDirectorySiblingDirectory("LayoutsArchive");

        public string InstallBackupPackage => Path.Combine(GetExecutionDirectorySiblingDirectory("InstallBackup"), "Package.zip");

        /// <summary>
        /// Keeps only the file name of the entry assembly's location, e.g. C:\Tool\Current\Tool.exe
        /// gives Tool.exe.
        /// </summary>
        public string ExecutableFileName => Path.GetFileName(_entryAssemblyProvider.GetEntryAssembly().Location);

        /// <summary>
        /// The alias comes from the well-known alias mapping and is combined without
        /// EscapePathPart, unlike in GetApplicationDirectory.
        /// </summary>
        public string JavaRuntimeDirectory => Path.Combine(AppsDirectory, WellKnownAppStorageAlias.GetAppPackageStorageAlias("tb_java_runtime"));

        public string GetAppDataDirectory(string userName, string appKey)
        {
            // Both names go through FormatFileName, e.g. user jdoe and key mail give
            // AppSettings/jdoe/mail when escaping leaves them unchanged.
            string usersSettingsDir = GetExecutionDirectorySiblingDirectory("AppSettings");
            string escapedUserName = FormatFileName(userName);
            string escapedAppKey = FormatFileName(appKey);
            return Path.Combine(usersSettingsDir, escapedUserName, escapedAppKey);
        }

        public string AppIconCache => Path.Combine(AppsDirectory, "IconCache");

        public string GetAppLogDirectory(string appKey)
        {
            // The key is escaped directly rather than through string.Format, so braces in it are
            // fine here.
            return Path.Combine(RootLogDirectory, _pathService.EscapePathPart(appKey));
        }

        public string GetLocalChromiumHostExePath(string alias)
        {
            // The alias must be non-empty and is combined unescaped.
            Argument.RequireNotNullOrEmpty(alias, nameof(alias));
            return Path.Combine(GetExecutionDirectorySiblingDirectory("Chromium"), alias, "AutobahnChromiumHost.exe");
        }

        public string GetChromiumCacheFolder(string alias, string userLogin)
        {
            Argument.RequireNotNullOrEmpty(alias, nameof(alias));
            // A null, empty or whitespace-only login selects one shared cache under the app
            // directory keyed ChromiumCache. Any other login gets its own
            // AppSettings/<user>/ChromiumHost/Cache/<alias>.
            var usesPerUser = !string.IsNullOrWhiteSpace(userLogin);
            if (usesPerUser)
            {
                var userAppData = GetAppDataDirectory(userLogin, "ChromiumHost");
                return Path.Combine(userAppData, "Cache", alias);
            }

            var userAppDataDir = GetApplicationDirectory("ChromiumCache");
            return Path.Combine(userAppDataDir, alias);
        }

        public string GetChromiumLogFolder(string alias)
        {
            Argument.RequireNotNullOrEmpty(alias, nameof(alias));
            // Shares the log root of GetAppLogDirectory, giving Logs/ChromiumHost/<alias>.
            var appDir = GetAppLogDirectory("ChromiumHost");
            return Path.Combine(appDir, alias);
        }

        public string ToolbarLogDirectory => Path.Combine(RootLogDirectory, "Toolbar");

        public string SetupLogDirectory => GetExecutionDirectorySiblingDirectory("..", "Autobahn Setup", "Logs");

        public string AutomationLogDirectory => GetExecutionDirectorySiblingDirectory("AutomationLogs");

        /// <summary>
        /// The current and updated manifests live in UserSettings, while the embedded copy with the
        /// same file name sits in the execution directory.
        /// </summary>
        public string CurrentComponentManifestFilePath => Path.Combine(UserSettingsDirectory, "ToolbarComponentManifest.json");

        public string UpdatedComponentManifestFilePath => Path.Combine(UserSettingsDirectory, "ToolbarComponentManifest.new.json");

        public string EmbeddedComponentManifestFilePath => Path.Combine(ExecutionDirectory, "ToolbarComponentManifest.json");

        /// <summary>
        /// Gets the directory for application package caching.
        /// </summary>
        public string GetApplicationPackageCacheDirectory(string appKey, string appLocation, string version) =>
            GetApplicationVersionDirectory(appKey, appLocation, version);

        /// <summary>
        /// Gets directory for a specified app key.
        /// </summary>
        public string GetApplicationDirectory(string appKey)
        {
            Argument.RequireNotNull(appKey, nameof(appKey));
            // The key is first mapped to its storage alias and then escaped. A null key is
            // rejected before the mapping.
            string alias = WellKnownAppStorageAlias.GetAppPackageStorageAlias(appKey);
            return Path.Combine(AppsDirectory, _pathService.EscapePathPart(alias));
        }

        /// <summary>
        /// Gets directory for specified location of an app with specified appKey.
        /// </summary>
        public string GetApplicationLocationDirectory(string appKey, string appLocation)
        {
            Argument.RequireNotNull(appKey, nameof(appKey));
            Argument.RequireNotNull(appLocation, nameof(appLocation));
            var appDirectory = GetApplicationDirectory(appKey);
            // The location is escaped like the alias, giving Apps/<alias>/<location>.
            appLocation = _pathService.EscapePathPart(appLocation);
            return Path.Combine(appDirectory, appLocation);
        }

        /// <summary>
        /// Gets directory for specified version of app with specified key and location.
        /// </summary>
        public string GetApplicationVersionDirectory(string appKey, string appLocation, string version)
        {
            var locationDir = GetApplicationLocationDirectory(appKey, appLocation);
            // The version is appended unescaped, and a null version makes Path.Combine throw
            // ArgumentNullException. GetApplicationPackageCacheDirectory returns this same path.
            return Path.Combine(locationDir, version);
        }

        /// <summary>
        /// GetFullPath resolves the "..", e.g. C:\Tool\Current gives C:\Tool.
        /// </summary>
        public string InstallationDirectory => Path.GetFullPath(Path.Combine(ExecutionDirectory, ".."));

        /// <summary>
        /// Compares only the last folder name of the execution directory, ignoring case, so ...\NEW
        /// counts but ...\New\bin does not.
        /// </summary>
        public bool IsRunningFromNewInstallationDirectory => String.Compare(new DirectoryInfo(ExecutionDirectory).Name, NewDirectoryName, StringComparison.InvariantCultureIgnoreCase) == 0;

        public string UserSettingsDirectory => GetExecutionDirectorySiblingDirectory("UserSettings");

        public string GetMyAppsCacheFilePath(string userName) =>
            GetUserDirectoryFilePath(userName, "MyApps.json");

        public string GetAppCacheFilePath(string userName, string appKey)
        {
            var escapedUserName = FormatFileName(userName);
            // The whole file name is formatted and then escaped, e.g. key mail gives
            // App_mail.json, so anything the escaping changes in the key is changed inside the
            // file name.
            var escapedAppKey = FormatFileName("App_{0}.json", appKey);
            return Path.Combine(UserSettingsDirectory, escapedUserName, escapedAppKey);
        }

        public string GetTermsCacheFilePath(string userName) =>
            GetUserDirectoryFilePath(userName, "Terms.json");

        public string GetAppTermsCacheFilePath(string userName, int termVersionId)
        {
            var escapedUserName = FormatFileName(userName);
            // termVersionId 7 gives Terms_7.bin.
            var escapedAppKey = FormatFileName("Terms_{0}.bin", termVersionId);
            return Path.Combine(UserSettingsDirectory, escapedUserName, escapedAppKey);
        }

        public string SafeModeToolbarPackageInfoCacheFilePath => Path.Combine(UserSettingsDirectory, "ToolbarPackage.json");

        public string GetFeatureFlagCacheFilePath(string userName) =>
            GetUserDirectoryFilePath(userName, "FeatureFlags.json");

        public string GetPublicFeatureFlagCacheFilePath(string userName = null)
        {
            // Without a user the file is shared in the UserSettings root; with a user it goes in
            // that user's folder.
            if (string.IsNullOrEmpty(userName))
            {
                return Path.Combine(UserSettingsDirectory, "PublicFeatureFlags.json");
            }
            return Path.Combine(UserSettingsDirectory, FormatFileName(userName), "PublicFeatureFlags.json");
        }

        public string GetPreferencesCacheFilePath(string userName, string suffix = null)
        {
            // A null or empty suffix gives Preferences.json, and suffix v2 gives
            // Preferences_v2.json. The suffix itself is not escaped.
            var separatorIfNeeded = string.IsNullOrEmpty(suffix) ? "" : "_";
            return GetUserDirectoryFilePath(userName, "Preferences" + separatorIfNeeded + suffix + ".json");
        }

        public string GetPreferencesUpdatesFilePath(string userName) =>
            GetUserDirectoryFilePath(userName, "PreferencesUpdates.json");

        public string GetLayoutCacheFilePath(string userName, string suffix = null)
        {
            // Same suffix rule as preferences: Layout.json or Layout_<suffix>.json.
            var separatorIfNeeded = string.IsNullOrEmpty(suffix) ? "" : "_";
            return GetUserDirectoryFilePath(userName, "Layout" + separatorIfNeeded + suffix + ".json");
        }

        public string GetLayoutArchiveFilePath(string userName, string suffix)
            => Path.Combine(GetLayoutArchiveDirectory(userName), $"Layout_{suffix}.json");

        public string GetLayoutArchiveDirectory(string userName)
        {
            var escapedUserName = FormatFileName(userName);
            return Path.Combine(LayoutsArchiveDirectory, escapedUserName);
        }

        public string GetLayoutUpdatesFilePath(string userName) =>
            GetUserDirectoryFilePath(userName, "LayoutUpdates.json");

        public string GetCorruptedLayoutFilePath(string userName, string suffix = null)
        {
            // Same suffix rule: CorruptedLayout.json or CorruptedLayout_<suffix>.json.
            var separatorIfNeeded = string.IsNullOrEmpty(suffix) ? "" : "_";
            return GetUserDirectoryFilePath(userName, "CorruptedLayout" + separatorIfNeeded + suffix + ".json");
        }

        public string GetUserDirectoryFilePath(string userName, string fileName)
        {
            // Base for most per-user files: only the user name is escaped, and fileName is
            // combined as given.
            var escapedUserName = FormatFileName(userName);
            return Path.Combine(UserSettingsDirectory, escapedUserName, fileName);
        }

        public string GetEntitlementsCacheFilePath(string userName, string domainName)
        {
            var escapedUserName = FormatFileName(userName);
            var escapedDomainName = FormatFileName("Entitlements_{0}.json", domainName);
            return Path.Combine(UserSettingsDirectory, escapedUserName, escapedDomainName);
        }

        public string SynapseMetadataDirectory => Path.Combine(UserSettingsDirectory, "SynapseMetadata");

        /// <summary>
        /// Host executables are expected in the execution directory itself, not in a sibling
        /// directory.
        /// </summary>
        public string SynapseHostFilePath => Path.Combine(ExecutionDirectory, "BrariVan.Toolbar.Synapse.Host.exe");

        public string IEHostFilePath => Path.Combine(ExecutionDirectory, "BrariVan.Toolbar.WebBrowsers.IEHost.exe");

        public string WebView2HostFilePath => Path.Combine(ExecutionDirectory, "BrariVan.Toolbar.WebBrowsers.WebView2Host.exe");

        public string IECompatibleHostFilePath => Path.Combine(ExecutionDirectory, "BrariVan.Toolbar.WebBrowsers.IECompatibleHost.exe");

        public string LiteFilePath => Path.Combine(ExecutionDirectory, "BrariVan.Toolbar.Lite.exe");

        public string MissionControlFilePath => Path.Combine(ExecutionDirectory, "GarlaTro.Magneto.MissionControl.Integration.exe");

        public string MultiProcessHostFilePath => Path.Combine(ExecutionDirectory, "BrariVan.Magneto.MultiProcessHost.exe");

        public string GetClientDiagnosticsConfigFilePath(string userName)
        {
            var escapedUserName = FormatFileName(userName);
            return Path.Combine(UserSettingsDirectory, escapedUserName, "ClientDiagnosticsConfig.json");
        }

        /// <summary>
        /// Root for the package, icon cache and Java runtime paths above.
        /// </summary>
        public string AppsDirectory => GetExecutionDirectorySiblingDirectory("Apps");

        private string GetExecutionDirectorySiblingDirectory(params string[] directories)
        {
            // Every named sibling directory goes through here; how the parts are joined to the
            // execution directory is left to the path service.
            return _pathService.GetExecutionDirectorySiblingPath(directories);
        }

        private string FormatFileName(string format, params object[] parameters)
        {
            // The first argument is always parsed as a composite format string, even when it is a
            // lone user name. A name containing { or } therefore makes string.Format throw
            // FormatException, and a null name throws ArgumentNullException. The formatted result
            // is escaped as one path part.
            string fileName = string.Format(format, parameters);
            return _pathService.EscapePathPart(fileName);
        }
    }
}
