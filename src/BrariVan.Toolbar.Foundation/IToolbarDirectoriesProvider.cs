namespace BrariVan.Toolbar.Foundation
{
    /// <summary>
    /// One place for every folder and file path the toolbar uses, so code shares paths rather than
    /// building its own.
    /// </summary>
    public interface IToolbarDirectoriesProvider : ISettingDirectoryProvider
    {
        /// <summary>
        /// Gets the toolbar execution directory i.e. where the toolbar.exe is running
        /// </summary>
        string ExecutionDirectory { get; }

        /// <summary>
        /// The two execution locations; IsRunningFromNewInstallationDirectory tells which one is in
        /// use.
        /// </summary>
        string DefaultExecutionDirectory { get; }

        string NewExecutionDirectory { get; }

        bool IsRunningFromNewInstallationDirectory { get; }

        /// <summary>
        /// Gets the root temp folder for the file system
        /// </summary>
        string RootTempDirectory { get; }

        /// <summary>
        /// Gives a different temp path on each call, so parallel work does not clash.
        /// </summary>
        string GetUniqueTempDirectoryPath();
            
        /// <summary>
        /// Gets the root folder where toolbar and application logs are stored
        /// </summary>
        string RootLogDirectory { get; }

        /// <summary>
        /// Archive folders for logs and for layouts.
        /// </summary>
        string LogsArchiveDirectory { get; }

        string LayoutsArchiveDirectory { get; }

        /// <summary>
        /// Gets the installation backup package path
        /// </summary>
        string InstallBackupPackage { get; }

        /// <summary>
        /// File name of the toolbar executable.
        /// </summary>
        string ExecutableFileName { get; }

        /// <summary>
        /// Gets the toolbar java runtime directory
        /// </summary>
        string JavaRuntimeDirectory { get; }

        /// <summary>
        /// Gets the application package cache directory for download and installation
        /// </summary>
        /// <param name="appKey">The application identifier</param>
        /// <param name="appLocation">The environment region one of australiaeast, etc</param>
        /// <param name="version"></param>
        string GetApplicationPackageCacheDirectory(string appKey, string appLocation, string version);

        /// <summary>
        /// Gets the application directory that contains application versions
        /// </summary>
        /// <param name="appKey">The application identifier</param>
        string GetApplicationDirectory(string appKey);

        /// <summary>
        /// Gets the location directory
        /// </summary>
        /// <param name="appKey">The application identifier</param>
        /// <param name="appLocation">The environment region one of australiaeast, etc</param>
        string GetApplicationLocationDirectory(string appKey, string appLocation);

        /// <summary>
        /// Gets the application version directory that all versions of the application are installed in.
        /// </summary>
        /// <param name="appKey">The application identifier</param>
        /// <param name="appLocation">The environment region one of australiaeast, etc</param>
        /// <param name="version">The application version</param>
        string GetApplicationVersionDirectory(string appKey, string appLocation, string version);

        /// <summary>
        /// Gets the toolbar install directory
        /// </summary>
        string InstallationDirectory { get; }

        /// <summary>
        /// Gets the application data folder for the specified user and application otherwise null
        /// </summary>
        /// <param name="userName">The logged in toolbar user</param>
        /// <param name="appKey">The application identifier</param>
        string GetAppDataDirectory(string userName, string appKey);

        /// <summary>
        /// Gets the application icon cache directory
        /// </summary>
        string AppIconCache { get; }

        /// <summary>
        /// Gets the application log directory
        /// </summary>
        /// <param name="appKey">The application identifier</param>
        string GetAppLogDirectory(string appKey);

        /// <summary>
        /// Gets the toolbar log directory
        /// </summary>
        string ToolbarLogDirectory { get; }

        /// <summary>
        /// Separate log folders for setup and for automation runs.
        /// </summary>
        string SetupLogDirectory { get; }

        string AutomationLogDirectory { get; }

        /// <summary>
        /// Gets the my apps cache path
        /// </summary>
        /// <param name="userName">The username</param>
        string GetMyAppsCacheFilePath(string userName);

        /// <summary>
        /// Gets the application metadata cache path
        /// </summary>
        /// <param name="userName">The username</param>
        /// <param name="appKey">The application identifier</param>
        string GetAppCacheFilePath(string userName, string appKey);

        /// <summary>
        /// Gets the whatsnew cache file path
        /// </summary>
        /// <param name="userName">The username</param>
        string GetTermsCacheFilePath(string userName);

        /// <summary>
        /// Gets the specific whatsNew terms cache path
        /// </summary>
        /// <param name="userName">The username</param>
        /// <param name="termVersionId">The term version</param>
        string GetAppTermsCacheFilePath(string userName, int termVersionId);

        /// <summary>
        /// Gets the installation component manifest file path
        /// </summary>
        string EmbeddedComponentManifestFilePath { get; }

        /// <summary>
        /// The current manifest and the updated one are kept apart, so the two can be compared
        /// after an update.
        /// </summary>
        string CurrentComponentManifestFilePath { get; }

        string UpdatedComponentManifestFilePath { get; }

        /// <summary>
        /// Cache file for the toolbar package info used in safe mode.
        /// </summary>
        string SafeModeToolbarPackageInfoCacheFilePath { get; }

        /// <summary>
        /// Gets the preferences cache path
        /// </summary>
        /// <param name="userName">The username</param>
        string GetPreferencesCacheFilePath(string userName, string suffix = null);

        /// <summary>
        /// Gets the preferences updates path
        /// </summary>
        /// <param name="userName">The username</param>
        string GetPreferencesUpdatesFilePath(string userName);

        /// <summary>
        /// Gets the entitlements cache path
        /// </summary>
        /// <param name="userName">The username</param>
        /// <param name="domainName">The application domain name</param>
        string GetEntitlementsCacheFilePath(string userName, string domainName);

        /// <summary>
        /// Gets the path to the synapse metadata directory containing host files for all registered appkeys
        /// </summary>
        string SynapseMetadataDirectory { get; }

        /// <summary>
        /// Gets the synapse headless host file path
        /// </summary>
        string SynapseHostFilePath { get; }

        /// <summary>
        /// Gets the synapse IEHost file path
        /// </summary>
        string IEHostFilePath { get; }

        /// <summary>
        /// Gets the synapse WebView2Host file path
        /// </summary>
        string WebView2HostFilePath { get; }

        /// <summary>
        /// Gets the synapse IEHost file path but in IE Compatible Mode
        /// </summary>
        string IECompatibleHostFilePath { get; }

        /// <summary>
        /// Gets the lite appkeys frame host file path.
        /// </summary>
        string LiteFilePath { get; }

        /// <summary>
        /// Gets the mission control host file file path.
        /// </summary>
        string MissionControlFilePath { get; }

        /// <summary>
        /// Gets the synapse multiprocesshost.exe file path.
        /// </summary>
        string MultiProcessHostFilePath { get; }

        /// <summary>
        /// Gets the synapse app host directory containing internal application pages
        /// </summary>
        string AppsDirectory { get; }

        /// <summary>
        /// Gets the client diagnostics json file path
        /// </summary>
        /// <param name="userName">The test user username for which to get the perf logging settings</param>
        string GetClientDiagnosticsConfigFilePath(string userName);

        /// <summary>
        /// Gets the path to the local chromium host exe for the given host alias.
        /// </summary>
        string GetLocalChromiumHostExePath(string alias);

        /// <summary>
        /// Gets the Chromium cache folder path for the given host alias and user
        /// </summary>
        string GetChromiumCacheFolder(string alias, string userLogin);

        /// <summary>
        /// Gets the Chromium log folder path for the given host alias
        /// </summary>
        string GetChromiumLogFolder(string alias);

        /// <summary>
        /// Gets the feature flag cache path
        /// </summary>
        /// <param name="userName">the username</param>
        string GetFeatureFlagCacheFilePath(string userName);

        /// <summary>
        /// Gets the saved layout cache path
        /// </summary>
        /// <param name="userName">the username</param>
        string GetLayoutCacheFilePath(string userName, string suffix = null);

        /// <summary>
        /// Layout archive file path for a user; suffix is optional and lets one user keep more than
        /// one archive.
        /// </summary>
        string GetLayoutArchiveFilePath(string userName, string suffix = null);

        /// <summary>
        /// Folder holding one user's layout archives.
        /// </summary>
        string GetLayoutArchiveDirectory(string userName);

        /// <summary>
        /// Gets the layout updates path
        /// </summary>
        /// <param name="userName">The username</param>
        string GetLayoutUpdatesFilePath(string userName);

        /// <summary>
        /// Gets the public feature flag cache path
        /// </summary>
        /// <param name="userName">the username</param>
        string GetPublicFeatureFlagCacheFilePath(string userName);

        /// <summary>
        /// Path where an unreadable layout file is set aside, so it is not loaded again.
        /// </summary>
        string GetCorruptedLayoutFilePath(string userName, string suffix = null);
        
        /// <summary>
        /// Builds the path of a named file in one user's folder.
        /// </summary>
        string GetUserDirectoryFilePath(string userName, string fileName);
    }
}
