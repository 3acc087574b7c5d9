/*
 * Represents one installed package version of an app at a location, and knows how to launch an
 * entry point from it and how to remove it from disk. Launching resolves the executable path,
 * honouring a per-app location override, and copies any location-specific subfolder over the
 * installation directory. It then checks that the file exists and passes a launch request to the
 * process launcher obtained from the factory delegate. Uninstall deletes the installation
 * directory through a temporary transaction directory and only logs failures.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.ProcessLauncher;
using BrariVan.Toolbar.Foundation.Model.Packages.E2ESupport;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.Packages
{
    internal sealed class Package : IPackage
    {
        private static readonly ILog Log = LogManager.GetLogger<Package>();

        /// <summary>
        /// A factory delegate that is invoked anew on every launch rather than resolved once in the
        /// constructor.
        /// </summary>
        private readonly Func<IAppProcessLauncher> _processLauncherService;
        private readonly IToolbarContext _toolbarContext;
        private readonly IFileSystem _fileSystem;
        private readonly IStandardOutputRedirector _standardOutputRedirector;
        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        private readonly IAppsLocationOverrideService _appsLocationOverrideService;

        public Package(string appKey, string locationName, string version, string installationDirectory, 
            Func<IAppProcessLauncher> processLauncherService, IToolbarContext toolbarContext,
            IFileSystem fileSystem, IStandardOutputRedirector standardOutputRedirector,
            IToolbarDirectoriesProvider toolbarDirectoriesProvider,
            IAppsLocationOverrideService appsLocationOverrideService)
        {
            // Only the installation directory is rejected when null; IsInstalled, Start, the
            // location copy and Uninstall all build on it. The other arguments are stored
            // unchecked.
            if (installationDirectory == null)
                throw new ArgumentNullException(nameof(installationDirectory));

            AppKey = appKey;
            LocationName = locationName;
            Version = version;
            InstallationDirectory = installationDirectory;
            _processLauncherService = processLauncherService;
            _toolbarContext = toolbarContext;
            _fileSystem = fileSystem;
            _standardOutputRedirector = standardOutputRedirector;
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
            _appsLocationOverrideService = appsLocationOverrideService;
        }

        public string AppKey { get; }
        public string LocationName { get; }
        public string Version { get; }
        public string InstallationDirectory { get; }

        /// <summary>
        /// Hands the work to TaskHelper.ScheduleOnThreadPool and awaits it. Start takes workingDir
        /// after runUnderToolbarJobObject, so the arguments are reordered here.
        /// </summary>
        public async Task<IProcess> StartAsync(string entryPoint, string parameters = null, string workingDir = null, IEnumerable<KeyValuePair<string, string>> environmentVariables = null, string standardInput = null, bool runUnderToolbarJobObject = false, Action<StreamReader, StreamReader> standardOutputAction = null, bool createNoWindow = false)
        {
            return await TaskHelper.ScheduleOnThreadPool(() => Start(entryPoint, parameters, environmentVariables, standardInput, runUnderToolbarJobObject, workingDir, standardOutputAction, createNoWindow)).ConfigureAwait(false);
        }

        /// <summary>
        /// Only checks that the installation directory exists, not what it contains.
        /// </summary>
        public bool IsInstalled()
        {
            return _fileSystem.DirectoryExists(InstallationDirectory);
        }

        private async Task<IProcess> Start(string entryPoint, string parameters, IEnumerable<KeyValuePair<string,string>> environmentVariables, string standardInput, bool runUnderToolbarJobObject, string workDir, Action<StreamReader, StreamReader> standardOutputAction, bool createNoWindow)
        {
            Log.DebugFormat("Starting '{0}' with parameters: {1}.", entryPoint, parameters);
            var appLocationOverrideDto = _appsLocationOverrideService.GetOverride(AppKey);
            var installationDirectory = InstallationDirectory;
            // An override changes only where the entry point file is looked up; the location copy
            // below and the default working directory still use InstallationDirectory.
            if (AppLocationOverrideDto.UseOverridenPath(appLocationOverrideDto))
            {
                installationDirectory = appLocationOverrideDto.Path;
            }
            var filename = System.IO.Path.Combine(installationDirectory, entryPoint);
            // The location files are copied before the existence check, so the copy also runs when
            // the launch then fails for a missing entry point.
            SwitchConfigurationBasedOnLocation();

            if (!_fileSystem.FileExists(filename))
            {
                Log.ErrorFormat("Could not find file {0}", filename);
                throw new ApplicationException("Could not find file " + filename + ", the application is not properly installed or misconfigured in App Market Admin (check executable name field in publishing portal)");
            }

            // Without a caller-supplied handler, the process output and error streams go to a log
            // file through the redirector, keyed by AppKey.
            standardOutputAction = standardOutputAction ?? ((output, error) => _standardOutputRedirector.RedirectStandardOutputToLogFile(AppKey, output, error));

            try
            {
                var request = new ProcessLaunchRequest(filename, parameters, environmentVariables, standardInput, workDir ?? InstallationDirectory, runUnderToolbarJobObject, standardOutputAction, createNoWindow);
                Log.DebugFormat("Launching process: {0}.", request.FileName);
                var response = await _processLauncherService().Start(request).ConfigureAwait(false);
                return response.Process;
            }
            catch (ProcessClosedWhileLaunchingException)
            {
                throw;
            }
            catch (Exception exception)
            {
                throw new ApplicationException("An error occurred while starting " + entryPoint, exception);
            }
        }

        /// <summary>
        /// Before each launch, copies the connected location's subfolder over the installation
        /// directory with overwrite and locking enabled. Example: with subfolder X, files from
        /// InstallationDirectory\X replace same-named files in InstallationDirectory. An empty or
        /// missing subfolder name, or a subfolder that does not exist, leaves the files untouched.
        /// </summary>
        private void SwitchConfigurationBasedOnLocation()
        {
            var locationFolder = _toolbarContext.ConnectedLocation.LocationSubfolder;
            Log.DebugFormat("Connected location subfolder: {0}", locationFolder);

            if (string.IsNullOrEmpty(locationFolder))
            {
                Log.Warn("Toolbar server did not specified a connected location name, the application will be launched without reconfiguration of location specific files.");
                return;
            }

            var fullLocationPath = Path.Combine(InstallationDirectory, locationFolder);
            if (_fileSystem.DirectoryExists(fullLocationPath))
            {
                Log.DebugFormat("Copy directory ({0} => {1})", fullLocationPath, InstallationDirectory);
                _fileSystem.CopyDirectory(fullLocationPath, InstallationDirectory, overwrite: true, @lock: true);
            }
            else
            {
                Log.InfoFormat("No Location specific file found at '{0}', the application will not be reconfigured", fullLocationPath);
            }
        }

        /// <summary>
        /// Failures while deleting the installation directory are logged and swallowed, so callers
        /// get no signal of them. The finally block removes the temporary transaction directory
        /// whether or not the delete succeeded.
        /// </summary>
        public void Uninstall()
        {
            var packageTransactionDirectory = _toolbarDirectoriesProvider.GetUniqueTempDirectoryPath();
            Log.InfoFormat("Uninstalling package from directory {0}", InstallationDirectory);

            try
            {
                _fileSystem.DeleteDirectoryAsTransaction(InstallationDirectory, packageTransactionDirectory);
            }
            catch (Exception e)
            {
                Log.ErrorFormat("Failed to uninstall package from directory {0}", e, InstallationDirectory);
            }
            finally
            {
                _fileSystem.DeleteDirectorySafe(packageTransactionDirectory, forcedRetry: true);
            }
        }
    }
}
