/*
 * Installs an application package into a target directory. It first deletes any existing install
 * with retries. It then copies the package from its cache directory when that directory exists and
 * is not the target itself, and otherwise has the installer download it while forwarding converted
 * progress to the caller. A failed copy wipes the target and falls through to the download, and a
 * failed download wipes the target and rethrows.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.IO;
using Polly.Retry;
using static Polly.Policy;

namespace BrariVan.Toolbar.Foundation.Model.Update
{
	internal sealed class FullPackageApplicationInstaller : IFullPackageApplicationInstaller
	{
		private static readonly ILog Log = LogManager.GetLogger<FullPackageApplicationInstaller>();

		/// <summary>
		/// Being static, one policy serves every instance; it handles every exception type, with
		/// retry behaviour defined by RetryIoPolicyAndLogAsync.
		/// </summary>
		private static readonly AsyncRetryPolicy RetryPolicy = Handle<Exception>()
			.RetryIoPolicyAndLogAsync(Log);

		private readonly IInstaller _installer;
		private readonly IFileSystem _fileSystem;
		private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;

		public FullPackageApplicationInstaller(IInstaller installer, IFileSystem fileSystem, IToolbarDirectoriesProvider toolbarDirectoriesProvider)
		{
			Argument.RequireNotNull(installer, nameof(installer));
			Argument.RequireNotNull(fileSystem, nameof(fileSystem));
			Argument.RequireNotNull(toolbarDirectoriesProvider, nameof(toolbarDirectoriesProvider));

			_fileSystem = fileSystem;
			_installer = installer;
			_toolbarDirectoriesProvider = toolbarDirectoriesProvider;
		}

		/// <summary>
		/// Removes the existing install first, then copies from the package cache if that directory
		/// differs from the target and exists. Otherwise it downloads.
		/// </summary>
		public async Task Install(InstallPackageParameters installPackageParameters, IProgress<IProgressStatus> progress, CancellationToken cancellationToken)
		{
			// The check runs before RemoveApplication, so a null progress leaves the existing
			// install untouched.
			if (progress == null)
			{
				throw new ArgumentNullException(nameof(progress));
			}

			Log.Debug("Installing package");

			await RemoveApplication(installPackageParameters.InstallDirectoryPath, cancellationToken);

			// The cache path is keyed by app key, location and version, so each package version
			// resolves to its own cache directory.
			var resolvedPackageDirectory = _toolbarDirectoriesProvider.GetApplicationPackageCacheDirectory(
				installPackageParameters.OnlinePackageInfo.PackageIdentifier.AppKey,
				installPackageParameters.OnlinePackageInfo.PackageIdentifier.LocationName,
				installPackageParameters.OnlinePackageInfo.PackageIdentifier.Version);

			// When the cache directory is the target itself, the removal above has already emptied
			// it, so copying is skipped and a download follows.
			if (!string.Equals(resolvedPackageDirectory, installPackageParameters.InstallDirectoryPath, StringComparison.InvariantCulture))
			{
				try
				{
					if (_fileSystem.DirectoryExists(resolvedPackageDirectory))
					{
						_fileSystem.CopyDirectoryAsTransaction(resolvedPackageDirectory, installPackageParameters.InstallDirectoryPath, allowOverride: true);
						Log.InfoFormat("Installation completed successfully from cache dir {0} to {1}",
							resolvedPackageDirectory, installPackageParameters.InstallDirectoryPath);
						// Returning here skips the download entirely; progress is never reported
						// for a cache copy.
						return;
					}
				}
				catch (Exception ex)
				{
					Log.ErrorFormat("Exception while trying to copy package directory from cache path {0} to {1}", ex, resolvedPackageDirectory, installPackageParameters.InstallDirectoryPath);
					// The exception is logged but not rethrown; the partly copied target is
					// deleted so the download below starts from an empty directory.
					_fileSystem.DeleteDirectorySafe(installPackageParameters.InstallDirectoryPath, retriesOnError: true);
				}
			}

			try
			{
				// Each installer progress value is converted to an IProgressStatus before being
				// passed to the caller's progress.
				var downloadProgressHandler = new Progress<IInstallationProgress>(installationProgress =>
					progress.Report(InstallationProgressConverter.Convert(installationProgress)));
				var report = await _installer.InstallPackageAsync(installPackageParameters, downloadProgressHandler, cancellationToken);
				Log.InfoFormat("Installation completed successfully. Statistics: {0}", report);
			}
			catch
			{
				// The bare catch also covers cancellation; the partial install is removed and the
				// original exception rethrown unchanged.
				_fileSystem.DeleteDirectorySafe(installPackageParameters.InstallDirectoryPath, retriesOnError: true);
				throw;
			}
		}

		/// <summary>
		/// The deletion is transactional, with the backup kept under the temp root, and retried
		/// with the IO policy on a pool thread.
		/// </summary>
		private async Task RemoveApplication(string packageInstallationDirectory, CancellationToken cancellationToken)
		{
			var backupDir = _toolbarDirectoriesProvider.RootTempDirectory;

			// The same token goes to the pool-thread run and to the policy, so cancellation can
			// stop both the running delete and any further retries.
			await RetryPolicy.ExecuteAsync(fileSystem => TaskHelper.RunOnThreadPool(() =>
					_fileSystem.DeleteDirectoryAsTransaction(packageInstallationDirectory, backupDir), cancellationToken), cancellationToken)
				.ConfigureAwait(false);
		}
	}
}
