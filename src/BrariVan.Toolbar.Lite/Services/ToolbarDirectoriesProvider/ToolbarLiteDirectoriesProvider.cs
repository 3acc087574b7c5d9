/*
 * Builds the file-system paths the Lite build uses, placing each top-level folder such as Apps,
 * Logs, UserSettings and AppSettings beside the execution directory rather than inside it. Most
 * per-user locations get a suffix made from the escaped login of the current session, or the name
 * recorded after first authentication, and this is re-read from the toolbar context on every call,
 * so paths follow the signed-in user without caching. Most settings methods ignore their userName
 * parameter in favour of that suffix, and members the Lite build does not provide throw
 * NotSupportedException.
 */
using System;
using System.IO;
using System.Linq;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Lite.Services.ToolbarDirectoriesProvider
{
    [ManualRegistration]
    public class ToolbarLiteDirectoriesProvider : IToolbarDirectoriesProvider, ISettingDirectoryProvider
    {
        private readonly IPathService _pathService;
        private readonly IToolbarContext _toolbarContext;
        /// <summary>
        /// Only read by GetApplicationDirectory, and only for the two local Magneto app keys.
        /// </summary>
        private readonly ICommandLineArguments _commandLineArguments;

        public ToolbarLiteDirectoriesProvider(IPathService pathService, IToolbarContext toolbarContext, ICommandLineArguments commandLineArguments)
        {
            Argument.RequireNotNull(pathService, nameof(pathService));
            Argument.RequireNotNull(toolbarContext, nameof(toolbarContext));

            _pathService = pathService;
            _toolbarContext = toolbarContext;
            _commandLineArguments = commandLineArguments;
        }

        #region IDirectoriesProvider Members

        /// <summary>
        /// Every sibling path below is derived from this value on each access.
        /// </summary>
        public string ExecutionDirectory => _pathService.GetExecutionDirectoryPath();

        public string DefaultExecutionDirectory => throw new NotSupportedException();

        public string NewExecutionDirectory => GetExecutionDirectorySiblingDirectory("New");

        /// <summary>
        /// Always false: the Lite build never reports running from the New directory.
        /// </summary>
        public bool IsRunningFromNewInstallationDirectory => false;

        public string RootTempDirectory => _pathService.GetRootTempDirectoryPath();

        public string GetUniqueTempDirectoryPath()
        {
            return _pathService.GetUniqueTempDirectoryPath();
        }

        public string RootLogDirectory => GetExecutionDirectorySiblingDirectory("Logs");

        public string LogsArchiveDirectory => throw new NotSupportedException();

        public string InstallBackupPackage => throw new NotSupportedException();

        public string ExecutableFileName => "BrariVan.Toolbar.Lite.exe";

        /// <summary>
        /// Resolved through GetApplicationDirectory, so the Java runtime folder is per user like
        /// other app folders.
        /// </summary>
        public string JavaRuntimeDirectory => GetApplicationDirectory(WellKnownAppStorageAlias.GetAppPackageStorageAlias("tb_java_runtime"));

        /// <summary>
        /// For user "u1" and app "X" this is &lt;exec&gt;/../AppSettings/u1/X after normalisation,
        /// each part escaped; no session suffix is added.
        /// </summary>
        public string GetAppDataDirectory(string userName, string appKey)
        {
            var appSettingsDir = GetExecutionDirectorySiblingDirectory("AppSettings");
            var loginDirFileName = FormatFileName(userName);
            var appFileName = FormatFileName(appKey);
            return Path.Combine(appSettingsDir, loginDirFileName, appFileName);
        }

        public string AppIconCache => Path.Combine(AppsDirectory, "IconCache");

        /// <summary>
        /// The folder name is the app key, a dash and the user suffix, escaped as one part; for
        /// "Lite" it becomes &lt;exec&gt;/../Logs/Lite-&lt;user&gt;, which ToolbarLogDirectory
        /// uses.
        /// </summary>
        public string GetAppLogDirectory(string appKey)
        {
            var dirName = appKey + "-" + UserSessionSuffix();
            var logSubdirectory = _pathService.EscapePathPart(dirName);

            return Path.Combine(RootLogDirectory, logSubdirectory);
        }


        public string GetLocalChromiumHostExePath(string alias)
        {
            Argument.RequireNotNullOrEmpty(alias, nameof(alias));

            // One host executable per alias, shared by all users, under the Chromium sibling
            // folder.
            return Path.Combine(GetExecutionDirectorySiblingDirectory("Chromium"), alias, "AutobahnChromiumHost.exe");
        }

        public string GetChromiumCacheFolder(string alias, string userLogin)
        {
            Argument.RequireNotNullOrEmpty(alias, nameof(alias));

            // With a login the cache lives under that user's AppSettings ChromiumHost folder;
            // without one it falls back to the session-suffixed ChromiumCache app folder.
            return !string.IsNullOrWhiteSpace(userLogin)
                ? Path.Combine(GetAppDataDirectory(userLogin, "ChromiumHost"), "Cache", alias)
                : Path.Combine(GetApplicationDirectory("ChromiumCache"), alias);
        }

        public string GetChromiumLogFolder(string alias)
        {
            Argument.RequireNotNullOrEmpty(alias, nameof(alias));

            // Nested inside the per-user ChromiumHost log folder, one subfolder per alias.
            return Path.Combine(GetAppLogDirectory("ChromiumHost"), alias);
        }

        public string ToolbarLogDirectory => GetAppLogDirectory("Lite");

        /// <summary>
        /// Lite has no setup or automation logs, so both paths are empty strings instead of
        /// throwing.
        /// </summary>
        public string SetupLogDirectory => string.Empty;

        public string AutomationLogDirectory => string.Empty;

        public string EmbeddedComponentManifestFilePath => Path.Combine(ExecutionDirectory, "ToolbarComponentManifest.json");

        /// <summary>
        /// The embedded manifest sits beside the executable, while the current and updated copies
        /// are shared by all users in the unsuffixed UserSettings folder.
        /// </summary>
        public string CurrentComponentManifestFilePath => Path.Combine(UserSettingsWithoutSuffix, "ToolbarComponentManifest.json");

        public string UpdatedComponentManifestFilePath => Path.Combine(UserSettingsWithoutSuffix, "ToolbarComponentManifest.new.json");

        /// <summary>
        /// No user suffix here, so cached packages are shared between users; key and location are
        /// escaped but version is used as given.
        /// </summary>
        public string GetApplicationPackageCacheDirectory(string appKey, string appLocation, string version)
        {
            appKey = _pathService.EscapePathPart(appKey);
            appLocation = _pathService.EscapePathPart(appLocation);

            return Path.Combine(AppsDirectory, appKey, appLocation, version);
        }

        /// <summary>
        /// Apart from the two local Magneto cases, the folder is the app's storage alias, a dash
        /// and the user suffix, e.g. &lt;exec&gt;/../Apps/&lt;alias&gt;-&lt;user&gt;; the location
        /// and version methods below nest inside it.
        /// </summary>
        public string GetApplicationDirectory(string appKey)
        {
            Argument.RequireNotNull(appKey, nameof(appKey));

            // Lite: machine-wide shared local Magneto, ignore user suffix
            if (   (appKey == "MagnetoWeb" && _commandLineArguments.UseLocalMagnetoWeb)
                || (appKey == "TBNG-MAGNETO-AUTOMATION" && _commandLineArguments.UseLocalMagnetoAutomation) )
            {
                return Path.Combine(AppsDirectory, appKey);
            }

            var dirName = WellKnownAppStorageAlias.GetAppPackageStorageAlias(appKey) + "-" + UserSessionSuffix();
            var subdirectory = _pathService.EscapePathPart(dirName);

            return Path.Combine(AppsDirectory, subdirectory);
        }

        public string GetApplicationLocationDirectory(string appKey, string appLocation)
        {
            Argument.RequireNotNull(appKey, nameof(appKey));
            Argument.RequireNotNull(appLocation, nameof(appLocation));

            var appDir = GetApplicationDirectory(appKey);

            appLocation = _pathService.EscapePathPart(appLocation);

            return Path.Combine(appDir, appLocation);
        }

        public string GetApplicationVersionDirectory(string appKey, string appLocation, string version)
        {
            var appLocationDir = GetApplicationLocationDirectory(appKey, appLocation);

            return Path.Combine(appLocationDir, version);
        }

        #endregion

        #region ISettingDirectoryProvider Members

        /// <summary>
        /// Normalises the execution directory into an absolute path.
        /// </summary>
        public string InstallationDirectory => Path.GetFullPath(ExecutionDirectory);

        /// <summary>
        /// When no user is known and the escaped suffix is empty, Path.Combine skips it and this
        /// equals UserSettingsWithoutSuffix.
        /// </summary>
        public string UserSettingsDirectory => GetExecutionDirectorySiblingDirectory("UserSettings", UserSessionSuffix());

        public string UserSettingsWithoutSuffix => GetExecutionDirectorySiblingDirectory("UserSettings");

        public string LayoutsArchiveDirectory => GetExecutionDirectorySiblingDirectory("LayoutsArchive");

        public string GetMyAppsCacheFilePath(string userName)
        {
            return Path.Combine(UserSettingsDirectory, "MyApps.json");
        }

        public string GetAppCacheFilePath(string userName, string appKey)
        {
            // The key is formatted into App_{0}.json and the whole name escaped, so key "abc"
            // gives App_abc.json before escaping, under the user's settings folder.
            var fileName = FormatFileName("App_{0}.json", appKey);
            return Path.Combine(UserSettingsDirectory, fileName);
        }

        public string GetTermsCacheFilePath(string userName)
        {
            return Path.Combine(UserSettingsDirectory, "Terms.json");
        }

        public string GetAppTermsCacheFilePath(string userName, int termVersionId)
        {
            // An int needs no escaping, so id 7 gives Terms_7.bin.
            var fileName = $"Terms_{termVersionId}.bin";
            return Path.Combine(UserSettingsDirectory, fileName);
        }

        public string SafeModeToolbarPackageInfoCacheFilePath
        {
            get { return Path.Combine(UserSettingsDirectory, "ToolbarPackage.json"); }
        }

#pragma warning disable RS0030 // Do not use banned APIs
        public string GetPreferencesCacheFilePath(string userName, string suffix)
        {
            // Lite: user through the suffix
            return Path.Combine(UserSettingsDirectory, "Preferences.json");
        }

        public string GetFeatureFlagCacheFilePath(string userName)
        {
            return Path.Combine(UserSettingsDirectory, "FeatureFlags.json");
        }

        public string GetPreferencesUpdatesFilePath(string userName)
        {
            return Path.Combine(UserSettingsDirectory, "PreferencesUpdates.json");
        }

        public string GetLayoutCacheFilePath(string userName, string suffix)
        {
            // Suffix "A" gives Layout_A.json; null or empty gives Layout.json.
            var suffixPostfix = string.IsNullOrEmpty(suffix) ? "" : "_";
            return Path.Combine(UserSettingsDirectory, "Layout" + suffixPostfix + suffix + ".json");
        }

        public string GetLayoutArchiveFilePath(string userName, string suffix = null)
        {
            // The underscore is always added here, so a null suffix gives Layout_.json in the
            // user's archive folder.
            return Path.Combine(GetLayoutArchiveDirectory(userName), "Layout_" + suffix + ".json");
        }

        public string GetLayoutArchiveDirectory(string userName)
        {
            // Unlike most settings paths, the archive is split by the userName argument under
            // LayoutsArchive, not by the session suffix.
            var loginDirFileName = FormatFileName(userName);
            return Path.Combine(LayoutsArchiveDirectory, loginDirFileName);
        }

        public string GetLayoutUpdatesFilePath(string userName)
        {
            return Path.Combine(UserSettingsDirectory, "LayoutUpdates.json");
        }

        public string GetCorruptedLayoutFilePath(string userName, string suffix = null)
        {
            // Same suffix rule as GetLayoutCacheFilePath: suffix "A" gives CorruptedLayout_A.json.
            var suffixPostfix = string.IsNullOrEmpty(suffix) ? "" : "_";
            return Path.Combine(UserSettingsDirectory, "CorruptedLayout" + suffixPostfix + suffix + ".json");
        }

        public string GetUserDirectoryFilePath(string userName, string fileName)
        {
            // fileName is combined unescaped.
            return Path.Combine(UserSettingsDirectory, fileName);
        }


        /// <summary>
        /// With a name, the file moves into an escaped per-name subfolder of the user's settings
        /// folder.
        /// </summary>
        public string GetPublicFeatureFlagCacheFilePath(string userName = null)
        {
            // Lite: always user-scoped
            return string.IsNullOrEmpty(userName)
                ? Path.Combine(UserSettingsDirectory, "PublicFeatureFlags.json")
                : Path.Combine(UserSettingsDirectory, FormatFileName(userName), "PublicFeatureFlags.json");
        }

        public string GetEntitlementsCacheFilePath(string userName, string domainName)
        {
            // Entitlements_{0}.json with the domain name, escaped as a whole.
            var fileName = FormatFileName("Entitlements_{0}.json", domainName);
            return Path.Combine(UserSettingsDirectory, fileName);
        }
#pragma warning restore RS0030 // Do not use banned APIs

        public string SynapseMetadataDirectory => Path.Combine(UserSettingsDirectory, "SynapseMetadata");

        public string SynapseHostFilePath => Path.Combine(ExecutionDirectory, "BrariVan.Toolbar.Synapse.Host.exe");

        public string IEHostFilePath => Path.Combine(ExecutionDirectory, "BrariVan.Toolbar.WebBrowsers.IEHost.exe");

        public string WebView2HostFilePath => Path.Combine(ExecutionDirectory, "BrariVan.Toolbar.WebBrowsers.WebView2Host.exe");

        public string IECompatibleHostFilePath => Path.Combine(ExecutionDirectory, "BrariVan.Toolbar.WebBrowsers.IECompatibleHost.exe");

        public string MissionControlFilePath => Path.Combine(ExecutionDirectory, "GarlaTro.Magneto.MissionControl.Integration.exe");

        public string MultiProcessHostFilePath => Path.Combine(ExecutionDirectory, "BrariVan.Magneto.MultiProcessHost.exe");

        public string LiteFilePath => throw new NotSupportedException();

        public string GetClientDiagnosticsConfigFilePath(string userName)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IToolbarDirectoriesProvider Members

        /// <summary>
        /// All app, package and icon-cache folders hang off this Apps sibling.
        /// </summary>
        public string AppsDirectory => GetExecutionDirectorySiblingDirectory("Apps");

        #endregion

        /// <summary>
        /// Re-read on each call: the session login wins, then the name after first authentication,
        /// then an empty string, escaped for use in a path.
        /// </summary>
        private string UserSessionSuffix()
        {
            var userName = _toolbarContext.Session?.UserLogin ?? _toolbarContext.UserNameAfterFirstAuthentication ?? string.Empty;
            return _pathService.EscapePathPart(userName);
        }

        /// <summary>
        /// Combines the execution directory, "..", and the given parts, then normalises; with
        /// execution directory C:\T\bin, ("Logs") gives C:\T\Logs.
        /// </summary>
        private string GetExecutionDirectorySiblingDirectory(params string[] directories)
        {
            var finalLocation = new[] {ExecutionDirectory, ".."}
                                .Concat(directories)
                                .ToArray();

            return Path.GetFullPath(Path.Combine(finalLocation));
        }

        /// <summary>
        /// Formats first, then escapes the whole result as one path part; callers with one argument
        /// pass it as the format itself.
        /// </summary>
        private string FormatFileName(string format, params object[] parameters)
        {
            var rawFileName = string.Format(format, parameters);

            return _pathService.EscapePathPart(rawFileName);
        }
    }
}
