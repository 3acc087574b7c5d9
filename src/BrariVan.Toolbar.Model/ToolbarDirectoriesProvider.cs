namespace BrariVan.Toolbar.Model {
  using System;
  using System.IO;

  using BrariVan.Toolbar.Foundation;
  using BrariVan.Toolbar.Foundation.IO;

  /// <summary>
  /// Registered by hand with the container rather than by convention; every path is recomputed on
  /// each access from the path service, so nothing here is cached.
  /// </summary>
  [ManualRegistration]
  public class ToolbarDirectoriesProvider : IToolbarDirectoriesProvider, ISettingDirectoryProvider {
    private const string NewDirectoryName = "New";
    private readonly IPathService _pathService;
    private readonly IEntryAssemblyProvider _entryAssemblyProvider;

    /// <summary>
    /// Only pathService is checked; a null entryAssemblyProvider is accepted here and fails later,
    /// on the first read of ExecutableFileName.
    /// </summary>
    public ToolbarDirectoriesProvider(IPathService pathService, IEntryAssemblyProvider entryAssemblyProvider) {
      Argument.RequireNotNull(pathService, nameof(pathService));
      _pathService = pathService;
      _entryAssemblyProvider = entryAssemblyProvider;
    }

    /// <summary>
    /// Gets execution directory.
    /// </summary>
    public string ExecutionDirectory {
      get {
        return _pathService.GetExecutionDirectoryPath();
      }
    }

    /// <summary>
    /// Gets default directory to execute toolbar from.
    /// </summary>
    /// <value>Default execution directory.</value>
    public string DefaultExecutionDirectory {
      get {
        // Sibling folders sit next to the execution directory, so Current, New, Logs and Apps
        // share one parent.
        return GetExecutionDirectorySiblingDirectory("Current");
      }
    }

    /// <summary>
    /// Gets directory where the new version of toolbar locates.
    /// </summary>
    /// <value>New toolbar version directory.</value>
    public string NewExecutionDirectory {
      // Shares NewDirectoryName with IsRunningFromNewInstallationDirectory; renaming one side
      // alone breaks that check.
      get {
        return GetExecutionDirectorySiblingDirectory(NewDirectoryName);
      }
    }

    /// <summary>
    /// Gets the root temp directory where toolbar stores temporal files.
    /// </summary>
    /// <value>Root temp directory.</value>
    public string RootTempDirectory {
      get {
        return _pathService.GetRootTempDirectoryPath();
      }
    }

    public string GetUniqueTempDirectoryPath() {
      return _pathService.GetUniqueTempDirectoryPath();
    }

    /// <summary>
    /// Gets the root log directory where toolbar stores logs.
    /// </summary>
    /// <value>Root log directory.</value>
    public string RootLogDirectory {
      get {
        return GetExecutionDirectorySiblingDirectory("Logs");
      }
    }

    public string LogsArchiveDirectory {
      get {
        return GetExecutionDirectorySiblingDirectory("LogsArchive");
      }
    }

    /// <summary>
    /// Gets the location of the package backup of the toolbar.
    /// </summary>
    public string InstallBackupPackage {
      get {
        // Only this path carries a file name; callers get the zip path, not its folder.
        return Path.Combine(GetExecutionDirectorySiblingDirectory("InstallBackup"), "Package.zip");
      }
    }

    /// <summary>
    /// Gets the file name of the executable file.
    /// </summary>
    public string ExecutableFileName {
      get {
        return Path.GetFileName(_entryAssemblyProvider.GetEntryAssembly().Location);
      }
    }

    public string JavaRuntimeDirectory {
      get {
        // Goes through the storage alias table so the runtime lands in the same folder that
        // GetApplicationDirectory would pick for this key.
        return Path.Combine(AppsDirectory, WellKnownAppStorageAlias.GetAppPackageStorageAlias("tb_java_runtime"));
      }
    }

    /// <summary>
    /// Gets the application data directory of the currently logged-in user.
    /// </summary>
    /// <returns>Application data directory.</returns>
    public string GetAppDataDirectory(string userName, string appKey) {
      // Both user and app names are escaped so that neither can add separators or leave the
      // AppSettings tree.
      var localSettingsDirectory = GetExecutionDirectorySiblingDirectory("AppSettings");
      var userFolder = FormatFileName(userName);
      var appFolder = FormatFileName(appKey);

      return Path.Combine(localSettingsDirectory, userFolder, appFolder);
    }

    /// <summary>
    /// Gets the application icon cache directory of the currently logged-in user.
    /// </summary>
    /// <returns>Gets application icon cache directory.</returns>
    public string AppIconCache {
      get {
        return Path.Combine(AppsDirectory, "IconCache");
      }
    }

    public string GetAppLogDirectory(string appKey) {
      return Path.Combine(RootLogDirectory, _pathService.EscapePathPart(appKey));
    }

    public string GetLocalChromiumHostExePath(string alias) {
      Argument.RequireNotNullOrEmpty(alias, nameof(alias));
      return Path.Combine(GetExecutionDirectorySiblingDirectory("Chromium"), alias, "AutobahnChromiumHost.exe");
    }

    public string GetChromiumCacheFolder(string alias, string userLogin) {
      Argument.RequireNotNullOrEmpty(alias, nameof(alias));

      // A blank login falls back to a shared cache under Apps, so cache folders are per user only
      // when a login is known.
      if (!string.IsNullOrWhiteSpace(userLogin)) {
        return Path.Combine(GetAppDataDirectory(userLogin, "ChromiumHost"), "Cache", alias);
      }

      return Path.Combine(GetApplicationDirectory("ChromiumCache"), alias);
    }

    public string GetChromiumLogFolder(string alias) {
      Argument.RequireNotNullOrEmpty(alias, nameof(alias));
      return Path.Combine(GetAppLogDirectory("ChromiumHost"), alias);
    }

    public string ToolbarLogDirectory {
      get {
        return Path.Combine(RootLogDirectory, "Toolbar");
      }
    }

    public string SetupLogDirectory {
      get {
        // Climbs one level above the execution directory's parent into the setup tool's own
        // folder.
        return GetExecutionDirectorySiblingDirectory("..", "Autobahn Setup", "Logs");
      }
    }

    public string AutomationLogDirectory {
      get {
        return GetExecutionDirectorySiblingDirectory("AutomationLogs");
      }
    }

    /// <summary>
    /// Current and updated manifests live under UserSettings, while the embedded one ships beside
    /// the executable; the same file name is used in both places.
    /// </summary>
    public string CurrentComponentManifestFilePath {
      get {
        return Path.Combine(UserSettingsDirectory, "ToolbarComponentManifest.json");
      }
    }

    public string UpdatedComponentManifestFilePath {
      get {
        return Path.Combine(UserSettingsDirectory, "ToolbarComponentManifest.new.json");
      }
    }

    public string EmbeddedComponentManifestFilePath {
      get {
        return Path.Combine(ExecutionDirectory, "ToolbarComponentManifest.json");
      }
    }

    public string GetApplicationPackageCacheDirectory(string appKey, string appLocation, string version) {
      // Cache application package in their version folder.
      return GetApplicationVersionDirectory(appKey, appLocation, version);
    }

    /// <summary>
    /// Gets application directory which contains the application data.
    /// </summary>
    /// <param name="appKey">The application key.</param>
    /// <returns>The directory where the application is stored.</returns>
    public string GetApplicationDirectory(string appKey) {
      // Only null is rejected; an empty key still resolves to a path through the alias lookup.
      Argument.RequireNotNull(appKey, nameof(appKey));

      var storageAlias = WellKnownAppStorageAlias.GetAppPackageStorageAlias(appKey);
      return Path.Combine(AppsDirectory, _pathService.EscapePathPart(storageAlias));
    }

    /// <summary>
    /// Gets the location(UAT/Prod) directory of the application data.
    /// </summary>
    /// <param name="appKey">The application key.</param>
    /// <param name="appLocation">The application download location.</param>
    /// <returns>The directory where the given app's location-related resource is stored.</returns>
    public string GetApplicationLocationDirectory(string appKey, string appLocation) {
      Argument.RequireNotNull(appKey, nameof(appKey));
      Argument.RequireNotNull(appLocation, nameof(appLocation));

      var appBaseDir = GetApplicationDirectory(appKey);

      // The location, for example UAT or Prod, is escaped like the key; version in
      // GetApplicationVersionDirectory is not escaped.
      appLocation = _pathService.EscapePathPart(appLocation);

      return Path.Combine(appBaseDir, appLocation);
    }

    /// <summary>
    /// Gets the version directory of the application data.
    /// </summary>
    /// <param name="appKey">The application key.</param>
    /// <param name="appLocation">The application download location.</param>
    /// <param name="version">The application version.</param>
    /// <returns>The directory where the given app's version's resource is stored.</returns>
    public string GetApplicationVersionDirectory(string appKey, string appLocation, string version) {
      // Version is appended raw, so a value holding separators or ".." changes the depth of the
      // result.
      return Path.Combine(GetApplicationLocationDirectory(appKey, appLocation), version);
    }

    /// <summary>
    /// Gets installation directory.
    /// </summary>
    /// <value>Installation directory.</value>
    public string InstallationDirectory {
      get {
        // GetFullPath normalizes the "..", so the result is the parent folder itself, not a path
        // ending in "..".
        return Path.GetFullPath(Path.Combine(ExecutionDirectory, ".."));
      }
    }

    /// <summary>
    /// Gets a value indicating whether running is from the New installation directory.
    /// </summary>
    /// <value><c>true</c> if running is from the New installation directory; otherwise, <c>false</c>.</value>
    public bool IsRunningFromNewInstallationDirectory {
      get {
        // Compares only the last folder name, case-insensitively, so any folder named "new" under
        // any parent matches.
        return string.Compare(new DirectoryInfo(ExecutionDirectory).Name, NewDirectoryName, StringComparison.InvariantCultureIgnoreCase) == 0;
      }
    }

    /// <summary>
    /// Gets user settings directory.
    /// </summary>
    public string UserSettingsDirectory {
      get {
        return GetExecutionDirectorySiblingDirectory("UserSettings");
      }
    }

    /// <summary>
    /// Gets MyApps.json.
    /// </summary>
    /// <returns>File path to store MyApps cache.</returns>
    public string GetMyAppsCacheFilePath(string userName) {
      return GetUserDirectoryFilePath(userName, "MyApps.json");
    }

    public string GetAppCacheFilePath(string userName, string appKey) {
      var userFolder = FormatFileName(userName);
      // The key goes through string.Format before escaping; for example "Foo" gives
      // "App_Foo.json". Braces in the format itself would throw.
      var jsonFileName = FormatFileName("App_{0}.json", appKey);

      return Path.Combine(UserSettingsDirectory, userFolder, jsonFileName);
    }

    /// <summary>
    /// Gets Terms.json.
    /// </summary>
    /// <returns>File path to store terms cache.</returns>
    public string GetTermsCacheFilePath(string userName) {
      return GetUserDirectoryFilePath(userName, "Terms.json");
    }

    /// <summary>
    /// Gets the path that stores the Application terms of the specified version.
    /// </summary>
    /// <param name="userName">Name of the user.</param>
    /// <param name="termVersionId">The term version id.</param>
    /// <returns>The application specific terms file path.</returns>
    public string GetAppTermsCacheFilePath(string userName, int termVersionId) {
      var userFolder = FormatFileName(userName);
      // Term version 42 gives "Terms_42.bin", stored per user under UserSettings.
      var termFileName = FormatFileName("Terms_{0}.bin", termVersionId);

      return Path.Combine(UserSettingsDirectory, userFolder, termFileName);
    }

    /// <summary>
    /// Gets ToolbarPackage.json.
    /// </summary>
    /// <returns>File path to store toolbar package info cache for safe mode.</returns>
    public string SafeModeToolbarPackageInfoCacheFilePath {
      get {
        return Path.Combine(UserSettingsDirectory, "ToolbarPackage.json");
      }
    }

    /// <summary>
    /// Gets FeatureFlags.json.
    /// </summary>
    /// <returns>File path to store Private FeatureFlags.</returns>
    public string GetFeatureFlagCacheFilePath(string userName) {
      return GetUserDirectoryFilePath(userName, "FeatureFlags.json");
    }

    /// <summary>
    /// Gets PublicFeatureFlags.json.
    /// </summary>
    /// <returns>File path to store Public FeatureFlags.</returns>
    public string GetPublicFeatureFlagCacheFilePath(string userName = null) {
      // Null or empty user selects a shared file at the UserSettings root instead of a per-user
      // folder.
      if (string.IsNullOrEmpty(userName)) {
        return Path.Combine(UserSettingsDirectory, "PublicFeatureFlags.json");
      }
      
      return Path.Combine(UserSettingsDirectory, FormatFileName(userName), "PublicFeatureFlags.json");
    }

    /// <summary>
    /// Gets the Preferences file path of the given user.
    /// </summary>
    /// <param name="userName">Name of the user.</param>
    /// <param name="suffix">The suffix of the preference file.</param>
    /// <returns>The Preferences file path of the given user.</returns>
    public string GetPreferencesCacheFilePath(string userName, string suffix = null) {
      // The underscore is added only when a suffix is given: "Preferences.json" without one,
      // "Preferences_x.json" with suffix "x".
      var suffixPrefix = string.IsNullOrEmpty(suffix) ? "" : "_";
      return GetUserDirectoryFilePath(userName, $"Preferences{suffixPrefix}{suffix}.json");
    }

    /// <summary>
    /// Gets the Preferences Updates file path.
    /// </summary>
    /// <param name="userName">Name of the user.</param>
    /// <returns>The Preferences Updates file path.</returns>
    public string GetPreferencesUpdatesFilePath(string userName) {
      return GetUserDirectoryFilePath(userName, "PreferencesUpdates.json");
    }

    /// <summary>
    /// Gets the Layout file path of the given user.
    /// </summary>
    /// <param name="userName">Name of the user.</param>
    /// <param name="suffix">The suffix of the layout file.</param>
    /// <returns>The Layout file path of the given user.</returns>
    public string GetLayoutCacheFilePath(string userName, string suffix = null) {
      var suffixPrefix = string.IsNullOrEmpty(suffix) ? "" : "_";
      return GetUserDirectoryFilePath(userName, $"Layout{suffixPrefix}{suffix}.json");
    }

    /// <summary>
    /// Gets the Layout Updates file path.
    /// </summary>
    /// <param name="userName">Name of the user.</param>
    /// <returns>The Layout Updates file path.</returns>
    public string GetLayoutUpdatesFilePath(string userName) {
      return GetUserDirectoryFilePath(userName, "LayoutUpdates.json");
    }

    /// <summary>
    /// Gets the corrupted layout file path for the given user.
    /// </summary>
    /// <param name="userName">Name of the user.</param>
    /// <param name="suffix">The suffix of the layout file.</param>
    /// <returns>The corrupted layout file path for the given user.</returns>
    public string GetCorruptedLayoutFilePath(string userName, string suffix = null) {
      var suffixPrefix = string.IsNullOrEmpty(suffix) ? "" : "_";
      return GetUserDirectoryFilePath(userName, $"CorruptedLayout{suffixPrefix}{suffix}.json");
    }

    /// <summary>
    /// Gets the file path in the specified user's directory.
    /// </summary>
    /// <param name="userName">Name of the user.</param>
    /// <param name="fileName">The file name.</param>
    /// <returns>The file path in the given user's specified directory.</returns>
    public string GetUserDirectoryFilePath(string userName, string fileName) {
      // The file name is joined unescaped; only the user folder is escaped.
      var userFolder = FormatFileName(userName);
      return Path.Combine(UserSettingsDirectory, userFolder, fileName);
    }

    /// <summary>
    /// Gets Entitlements.json.
    /// </summary>
    /// <param name="userName">The user name.</param>
    /// <param name="domainName">Domain Name</param>
    /// <returns>File path to store Entitlements cache.</returns>
    public string GetEntitlementsCacheFilePath(string userName, string domainName) {
      var userFolder = FormatFileName(userName);

      // The domain is formatted into the name before escaping, e.g. "Entitlements_EMEA.json".
      var jsonFileName = FormatFileName("Entitlements_{0}.json", domainName);

      return Path.Combine(UserSettingsDirectory, userFolder, jsonFileName);
    }

    /// <summary>
    /// Gets synapse metadata directory.
    /// </summary>
    public string SynapseMetadataDirectory {
      get {
        return Path.Combine(UserSettingsDirectory, "SynapseMetadata");
      }
    }

    /// <summary>
    /// Gets the synapse host file path.
    /// </summary>
    public string SynapseHostFilePath {
      get {
        return Path.Combine(ExecutionDirectory, "AutobahnSynapseHost.exe");
      }
    }

    public string IEHostFilePath {
      get {
        return Path.Combine(ExecutionDirectory, "AutobahnIEHost.exe");
      }
    }

    public string IECompatibleHostFilePath {
      get {
        return Path.Combine(ExecutionDirectory, "AutobahnIECompatibleHost.exe");
      }
    }

    public string LiteFilePath {
      get {
        return Path.Combine(ExecutionDirectory, "BrariVan.Toolbar.Lite.exe");
      }
    }

    public string MissionControlFilePath {
      get {
        return Path.Combine(ExecutionDirectory, "GarlaTro.Magneto.MissionControl.Integration.exe");
      }
    }

    public string MultiProcessHostFilePath {
      get {
        return Path.Combine(ExecutionDirectory, "BrariVan.Magneto.MultiProcessHost.exe");
      }
    }

    /// <summary>
    /// Gets the client diagnostics config file path.
    /// </summary>
    /// <returns>client diagnostic config file path.</returns>
    public string GetClientDiagnosticsConfigFilePath(string userName) {
      var userFolder = FormatFileName(userName);
      return Path.Combine(UserSettingsDirectory, userFolder, "ClientDiagnosticsConfig.json");
    }

    public string AppsDirectory {
      get {
        return GetExecutionDirectorySiblingDirectory("Apps");
      }
    }

    private string GetExecutionDirectorySiblingDirectory(params string[] directories) {
      return _pathService.GetExecutionDirectorySiblingPath(directories);
    }

    /// <summary>
    /// Any name passed without parameters is still run through string.Format, so literal braces in
    /// user names or keys would throw FormatException.
    /// </summary>
    private string FormatFileName(string format, params object[] parameters) {
      var escapedFormat = string.Format(format, parameters);
      return _pathService.EscapePathPart(escapedFormat);
    }
  }
}
