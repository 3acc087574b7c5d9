/*
 * Starts the broker as a child application. It first clears a stale lock file and servers
 * directory from the broker working directory. It then copies the configured environment
 * variables, adds the caller's instance id as the trusted launcher, and launches the app through
 * the launch service in that directory. After launch the downloaded certificate file is deleted,
 * with any error only logged. A small struct pairs a running instance with a task that completes
 * on initialization.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation.IO;
using Plexus;
using LogManager = Common.Logging.LogManager;

namespace BrariVan.Toolbar.Foundation.Model.Plexus
{
    // ReSharper disable once ClassNeverInstantiated.Global
    internal class PlexusBrokerLauncher : IPlexusBrokerLauncher
    {
        private static readonly ILog Log = LogManager.GetLogger<PlexusBrokerLauncher>();

        private readonly IPlexusBrokerConfigProvider _configProvider;
        private readonly ILaunchService _launchService;
        private readonly IFileSystem _fileSystem;

        public PlexusBrokerLauncher(IPlexusBrokerConfigProvider configProvider,
            ILaunchService launchService,
            IFileSystem fileSystem)
        {
            _configProvider = configProvider;
            _launchService = launchService;
            _fileSystem = fileSystem;
        }

        public async Task<IRunningApplication> Launch(IProgress<IProgressStatus> progress, UniqueId toolbarPlexusInstanceId)
        {
            // Cleanup finishes before the environment is read and the broker is launched.
            await TaskHelper.LogAndIgnoreExceptions(CleanupWorkingDir(_configProvider.BrokerWorkingDir),
                Log, "Exception while cleanup broker working dir").ConfigureAwait(false);

            // Copies the cached dictionary so the per-launch entry below is not written into the
            // provider's shared value. Reading it may trigger the certificate download.
            var environmentVariables = _configProvider.EnvironmentVariablesForPlexusBroker
                .ToDictionary(entry => entry.Key, entry => entry.Value);
            // Add throws if the key is already present; the provider's dictionary does not contain
            // this key.
            environmentVariables.Add("PLEXUS_TRUSTED_LAUNCHER_ID", toolbarPlexusInstanceId.ToString());

            // In 073's LaunchParameters: the toolbar starts the broker silently (no splash) and waits
            // for its process only, not for a UI.
            var launchParameters = new LaunchParameters(
                LaunchReferrer.Toolbar,
                environmentVariables: environmentVariables,
                skipWaitingForUI: true,
                skipSplashScreen: true,
                additionalLaunchProgress: progress,
                workingDir: _configProvider.BrokerWorkingDir);

            var appInstance = await _launchService.LaunchApp("PlexusBroker", launchParameters).ConfigureAwait(false);

            // We don't need the cert anymore: remove it if it is present (will be not in case of shared plexus broker)
            try
            {
                // The path comes from the copied environment. File.Delete does not throw when the
                // file is missing, and other errors are only logged, so the launched instance is
                // still returned.
                File.Delete(environmentVariables["PLEXUS_CERTIFICATE_PATH"]);
            }
            catch (Exception e)
            {
                Log.Warn("Error during post-launch cleanup", e);
            }

            Log.Info("Broker sub-process started");

            return appInstance;
        }

        private async Task CleanupWorkingDir(string workingDir)
        {
            Log.InfoFormat("Cleaning up broker working dir {0}", workingDir);
            // With a 5 s budget and 500 ms pauses, each target gets roughly ten delete attempts.
            TimeSpan retryTimeout = TimeSpan.FromSeconds(5);
            TimeSpan retryPeriod = TimeSpan.FromMilliseconds(500);
            
            string brokerLockFilePath = Path.Combine(workingDir, "plexus-interop-broker-lock");
            string serversDirPath = Path.Combine(workingDir, "servers");
            
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            // Stops as soon as the lock file is gone, a delete succeeds, or the budget runs out;
            // running out of time is not reported.
            while (_fileSystem.FileExists(brokerLockFilePath) && !_fileSystem.DeleteFileSafe(brokerLockFilePath) && stopwatch.Elapsed < retryTimeout)
            {
                await Task.Delay(retryPeriod);
            }
            // Restarted so the servers directory gets its own full budget.
            stopwatch.Restart();
            while (_fileSystem.DirectoryExists(serversDirPath) && !_fileSystem.DeleteDirectorySafe(serversDirPath, recursive: true) && stopwatch.Elapsed < retryTimeout)
            {
                await Task.Delay(retryPeriod);
            }
        }
    }

    public struct PlexusBrokerLaunchResult
    {
        /// <summary>
        /// Chains to this() so the struct's auto-properties are initialized before the body assigns
        /// them.
        /// </summary>
        public PlexusBrokerLaunchResult(IRunningApplication launchedInstance, Task initializationCompletion) : this()
        {
            LaunchedInstance = launchedInstance;
            InitializationCompletion = initializationCompletion;
        }

        public IRunningApplication LaunchedInstance { get; }
        
        /// <summary>
        /// Task which is finished when broker is initialized
        /// </summary>
        public Task InitializationCompletion { get; }
    }
}
