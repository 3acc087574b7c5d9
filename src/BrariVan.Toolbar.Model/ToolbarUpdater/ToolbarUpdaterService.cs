/*
 * Decides at startup whether the toolbar must be updated, and either finishes an update that is
 * already staged or stages a new one. AutoUpdateAsync first picks and stores the manifest. When
 * running from the new installation directory, it copies that directory over the default one, with
 * retries and a backup. Otherwise it checks the switches that disable updating, the free disk
 * space and the target version, then installs the target package and copies it into the new
 * execution directory. A result from UpdateTo asks for a restart; UpdateNotRequired means nothing
 * was staged.
 */
using Common.Logging;
using BrariVan.Toolbar.DataAccess.AutoUpdateService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.AutoUpdateService;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.Download;
using BrariVan.Toolbar.Foundation.Model.Packages;
using BrariVan.Toolbar.Foundation.Model.Packages.OnlinePackages;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.Foundation.UserSettings;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Model.ToolbarUpdater
{
    internal class ToolbarUpdaterService : IToolbarUpdaterService
    {
        private static readonly ILog Log = LogManager.GetLogger<ToolbarUpdaterService>();

        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        private readonly IPackageManager _packageManager;
        private readonly IWritableToolbarContext _toolbarContext;
        private readonly ITimedTaskFactory _timedTaskFactory;
        private readonly ICommandLineArguments _commandLineArguments;
        private readonly IToolbarComponentManifestService _manifestService;
        private readonly IFileSystem _fileSystem;

        /// <summary>
        /// The default free-space floor in whole gigabytes, used when the command line gives no
        /// MinimumDiskSpaceInGb value.
        /// </summary>
        private const int MinimumDiskSpaceInGb = 2;

        public ToolbarUpdaterService(
            IToolbarDirectoriesProvider toolbarDirectoriesProvider,
            IWritableToolbarContext toolbarContext,
            IPackageManager packageManager,
            IFileSystem fileSystem,
            ITimedTaskFactory timedTaskFactory,
            ICommandLineArguments commandLineArguments,
            IToolbarComponentManifestService manifestService)
        {
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
            _toolbarContext = toolbarContext;
            _fileSystem = fileSystem;
            _timedTaskFactory = timedTaskFactory;
            _commandLineArguments = commandLineArguments;
            _manifestService = manifestService;
            _packageManager = packageManager;
        }

        /// <summary>
        /// Returns true, and fills the disk-space fields of updateResult, when the drive holding
        /// path has less free space than required. Free space is truncated to whole gigabytes: 1.9
        /// GB free becomes 1, which is below the default floor of 2.
        /// </summary>
        private bool IsInSufficientDiskSpace(string path, UpdateResult updateResult)
        {
            var driverName = Path.GetPathRoot(path);
            var driveInfo = new DriveInfo(driverName);
            var diskSpace = (int) (driveInfo.AvailableFreeSpace / (1024 * 1024 * 1024));
            var minDiskSpace = _commandLineArguments.MinimumDiskSpaceInGb ?? MinimumDiskSpaceInGb;
            if (diskSpace < minDiskSpace)
            {
                // Keeps only the first two characters of the root, so a root of C:\ is reported as
                // C:.
                updateResult.Drive = driverName.Substring(0, 2);
                updateResult.DriveDiskSpaceInGB = diskSpace;
                updateResult.MinDiskSpaceRequiredInGB = minDiskSpace;
                updateResult.InsufficientDiskSpace = true;
                return true;
            }

            return false;
        }

        public async Task<IUpdateResult> AutoUpdateAsync(
            IProgress<IProgressStatus> progress,
            IToolbarAutoUpdateDetailsDto autoUpdateDetails,
            ToolbarSettings lastToolbarSettings)
        {
            Foundation.Argument.RequireNotNull(progress, "progress");

            progress.Report(ProgressStatus.LoadingConfiguration);
            var manifest = autoUpdateDetails.Manifest;
            // A missing manifest switches the context into safe mode but does not stop the method.
            // The null manifest is still passed to InitializeCurrentManifest unless the embedded
            // manifest is chosen below.
            if (manifest == null)
            {
                Log.WarnFormat("SAFE MODE: target manifest was not provided");
                _toolbarContext.NotifyToolbarSafeModeOn();
            }

            // A feature branch key forces the embedded manifest and blocks updating, unless a
            // specific version was given on the command line.
            var requireEmbedded = lastToolbarSettings.FeatureBranchKey != null && _commandLineArguments.SpecificVersion == null;
            var actualManifest = _commandLineArguments.DisableUpdate || requireEmbedded
                ? _manifestService.InitializeEmbeddedManifest()
                : _manifestService.InitializeCurrentManifest(manifest);
            // The chosen manifest is stored before any branch returns, so every path below,
            // including the restart path, sees it.
            _toolbarContext.SetCurrentManifest(actualManifest);

            // ### Restart ###
            // we are now running from new directory
            if (_toolbarDirectoriesProvider.IsRunningFromNewInstallationDirectory)
            {
                // After a restart into the new directory, the only work left is copying it to the
                // default directory; no update check runs.
                return await CompleteInstallation(progress);
            }

            progress.Report(ProgressStatus.CheckingForUpdate);
            // Any of these switches, or a required embedded manifest, skips the check and reports
            // that no update is required.
            if (_commandLineArguments.DisableUpdate
                || _commandLineArguments.UseLocalToolbar
                || _commandLineArguments.DisableUpdateStep
                || requireEmbedded)
            {
                Log.Warn($"Check for Toolbar package update was not performed since either /{nameof(ICommandLineArguments.DisableUpdate)}={_commandLineArguments.DisableUpdate} or {nameof(ICommandLineArguments.UseLocalToolbar)}={_commandLineArguments.UseLocalToolbar} or /{nameof(ICommandLineArguments.DisableUpdateStep)}={_commandLineArguments.DisableUpdateStep} or feature branch configured {requireEmbedded} command-line argument was specified.");
                return UpdateResult.UpdateNotRequired;
            }

            var updateResult = UpdateResult.UpdateNotRequired;
            // Free space is checked on the drive of the new execution directory, which is where
            // the package is copied later.
            if (IsInSufficientDiskSpace(_toolbarDirectoriesProvider.NewExecutionDirectory, updateResult))
            {
                return updateResult;
            }

            // When the two differ, the version in the active manifest wins over the version
            // activated for the user.
            var targetToolbarVersion = GetTargetToolbarVersion(autoUpdateDetails, actualManifest);
            var currentToolbarVersion = _toolbarContext.Configuration.Version;

            // The new directory is cleared before the versions are compared, so a leftover copy is
            // removed even when no update follows.
            CleanupNewDirectory();

            // The versions are compared as strings, so 1.2 and 1.2.0 count as different and lead
            // to an update.
            if (string.Equals(currentToolbarVersion, targetToolbarVersion, StringComparison.InvariantCulture))
            {
                Log.InfoFormat("Client version of Toolbar matches current server version, no update required. Version is {0}",
                               targetToolbarVersion);
                return UpdateResult.UpdateNotRequired;
            }

            // The package is identified by the fixed key TBNG, the location's package name and the
            // target version.
            var packageInfo = new OnlinePackageInfo(
                "TBNG",
                _toolbarContext.Location.ToolbarPackageLocationName,
                targetToolbarVersion,
                true);

            // Installation runs without cancellation, and the InstallationDirectory of the
            // returned package is the source of the copy below.
            var package = await this._packageManager.InstallOrUpdatePackage(packageInfo, progress, CancellationToken.None);

            var targetDirectory = string.Equals(currentToolbarVersion, targetToolbarVersion, StringComparison.InvariantCulture)
                ? _toolbarDirectoriesProvider.ExecutionDirectory
                : _toolbarDirectoriesProvider.NewExecutionDirectory;
            // Deleting first means the copy lands in an emptied directory rather than merging with
            // leftover files.
            _fileSystem.DeleteDirectorySafe(targetDirectory, true);
            _fileSystem.CopyDirectory(package.InstallationDirectory, targetDirectory, true, true);
            return UpdateResult.UpdateTo(targetToolbarVersion);
        }

        /// <summary>
        /// Starts from autoUpdateDetails.Version and replaces it with the manifest's TBNG active
        /// version when that version exists and differs. A warning is logged both when it is
        /// overridden and when the manifest has none. For example, user version 5.1 and manifest
        /// 5.2 give 5.2.
        /// </summary>
        private static string GetTargetToolbarVersion(
            IToolbarAutoUpdateDetailsDto autoUpdateDetails, IToolbarComponentManifestDto currentManifest)
        {
            var targetToolbarVersion = autoUpdateDetails.Version;
            var manifestToolbarVersion = GetToolbarVersionFromManifest(currentManifest);
            if (manifestToolbarVersion != null)
            {
                if (!string.Equals(targetToolbarVersion, manifestToolbarVersion, StringComparison.InvariantCulture))
                {
                    Log.WarnFormat(
                        @"Version of Toolbar specified in manifest {0} is different from the version activated for the current user {1}. Trying to use version specified in manifest...",
                        manifestToolbarVersion, targetToolbarVersion);
                    targetToolbarVersion = manifestToolbarVersion;
                }
            }
            else
            {
                Log.WarnFormat(@"Version of Toolbar is not specified in manifest. Using active version {0}.", targetToolbarVersion);
            }

            return targetToolbarVersion;
        }

        /// <summary>
        /// Returns null when the manifest, its version map or the TBNG entry is absent, which makes
        /// the caller keep the user's version.
        /// </summary>
        private static string GetToolbarVersionFromManifest(IToolbarComponentManifestDto currentManifest)
        {
            if (currentManifest?.AppKeyToVersionMap == null)
            {
                return null;
            }

            if (!currentManifest.AppKeyToVersionMap.TryGetValue("TBNG", out var version))
            {
                return null;
            }

            return version.ActiveVersion;
        }

        private void CleanupNewDirectory()
        {
            Log.InfoFormat("Deleting temporary install directory '{0}'...", _toolbarDirectoriesProvider.NewExecutionDirectory);
            _fileSystem.DeleteDirectorySafe(_toolbarDirectoriesProvider.NewExecutionDirectory, true);
        }

        /// <summary>
        /// Runs the copy on the thread pool. If every copy attempt fails, the ApplicationException
        /// from CopyNewVersionToDefaultDirectory propagates through this await to the caller of
        /// AutoUpdateAsync.
        /// </summary>
        private async Task<IUpdateResult> CompleteInstallation(IProgress<IProgressStatus> progress)
        {
            Log.Info("Toolbar is running in new installation directory, finalizing installation...");

            progress.Report(ProgressStatus.CompletingInstallation);

            await TaskHelper.RunOnThreadPool(CopyNewVersionToDefaultDirectory);

            return UpdateResult.UpdateNotRequired;
        }

        /// <summary>
        /// Replaces the default directory with the contents of the current execution directory.
        /// Each attempt copies into a fresh temporary directory, removes the old default directory
        /// through a transactional delete into another temporary path, then moves the copy into
        /// place. A failed attempt waits and retries with new temporary paths.
        /// </summary>
        private async Task CopyNewVersionToDefaultDirectory()
        {
            var from = _toolbarDirectoriesProvider.ExecutionDirectory;
            var to = _toolbarDirectoriesProvider.DefaultExecutionDirectory;
            var backupDirectory = GetTempDirectory();

            // A backup is taken only when the default directory exists. It is deleted on success
            // and moved back after the final failure.
            if (_fileSystem.DirectoryExists(to))
            {
                Log.InfoFormat("Creating backup of directory {0} to {1}", to, backupDirectory);
                _fileSystem.CopyDirectory(to, backupDirectory, true, true);
            }

            // Slow down due to problems with deploy when we have many retries with hight frequency.
            var retryDelays = new[]
                {
                    1, 1, 1, 2, 2, 2, 3, 3, 3, 4, 4, 4, 5, 5, 5, 10, 10, 10, 10, 10,
                    10, 15, 15, 15, 30, 30, 30, 60, 60, 60, 60, 60, 60
                }; // try for about 10 minutes
            // The 33 delays add up to 600 seconds, matching the ten-minute note. A wait also
            // follows the last failed attempt before the loop gives up.
            var retryNum = 0;
            var folderCopied = false;
            while (!folderCopied && retryNum < retryDelays.Length)
            {
                var delay = TimeSpan.FromSeconds(retryDelays[retryNum]);
                try
                {
                    // Copy new installation folder to temp folder
                    var intermediateDir = GetTempDirectory();
                    Log.InfoFormat("Copying new installation directory ({0}) to {1}.", from, intermediateDir);
                    _fileSystem.CopyDirectory(from, intermediateDir, true, true);

                    var deleteDir = GetTempDirectory();
                    Log.InfoFormat("Deleting {0}", to);
                    _fileSystem.DeleteDirectoryAsTransaction(to, deleteDir);
                    _fileSystem.DeleteDirectory(deleteDir, true); // try to remove directory, just in case it's still there (тут возможно какая-то асинхронщина)

                    Log.InfoFormat("Moving temporary installation directory ({0}) to {1}.", intermediateDir, to);
                    _fileSystem.MoveDirectory(intermediateDir, to);
                    folderCopied = true;
                }
                catch (Exception e)
                {
                    Log.WarnFormat("An error occurred while copying new installation directory ({0}) to {1}. Retrying in {2}sec...", e, from, to, (int)delay.TotalSeconds);
                }
                // The wait and the counter increment happen only after a failure, so a success
                // leaves the loop at the next condition check.
                if (!folderCopied)
                {
                    await _timedTaskFactory.Delay(delay, CancellationToken.None);
                    retryNum++;
                }
            }

            if (folderCopied)
            {
                Log.Info("'New' successfully copied to 'Current'. Deleting backup");
                _fileSystem.DeleteDirectorySafe(backupDirectory, true);
            }
            else
            {
                Log.Info("We could not copy 'New' to 'Current', try to restore backup");
                // The backup is moved back to restore the previous default directory before the
                // failure is thrown.
                _fileSystem.MoveDirectory(backupDirectory, to);

                throw new ApplicationException($"An error occurred while copying new installation directory ({from}) to {to}.");
            }
        }

        /// <summary>
        /// Each call returns a new random name under the root temp directory, so the backup,
        /// intermediate and delete paths each get a separate name.
        /// </summary>
        private string GetTempDirectory()
        {
            return Path.Combine(_toolbarDirectoriesProvider.RootTempDirectory, Path.GetRandomFileName());
        }
    }
}
