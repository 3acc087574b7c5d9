/*
 * Deletes the temporary MagnetoScreenshots folder and everything in it on a thread-pool task, and
 * returns that task. A missing folder is logged at debug level and counts as success. A failed
 * delete is logged as a warning and rethrown, so the returned task faults.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using BrariVan.Toolbar.Foundation;

using Common.Logging;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.PostStartup
{
	/// <summary>
	/// Cleans up MagnetoScreenshots directory from AppData/Local/Temp to clear possible stale files from previous sessions.
	/// </summary>
	class CleanUpMagnetoScreenshotsDirectory : IPostStartupStep
	{
		private static readonly ILog Log = LogManager.GetLogger<CleanUpMagnetoScreenshotsDirectory>();
		public Task Perform(StartupContext startupContext)
		{
			var taskBody = new Action(() =>
			{
				var directoryInfo = new DirectoryInfo(Path.Combine(Path.GetTempPath(), "MagnetoScreenshots"));
				if (directoryInfo.Exists != true)
				{
					Log.Debug($"MagnetoScreenshots directory {directoryInfo.FullName} does not exist");
					return;
				}
				else
				{
					Log.Debug($"MagnetoScreenshots directory {directoryInfo.FullName} exists, trying to remove it");
					try
					{
						// The true argument makes the delete recursive; without it a non-empty
						// directory throws IOException instead of being removed.
						directoryInfo.Delete(true);
					}
					catch (Exception e)
					{
						Log.Warn($"Error during attempt to delete MagnetoScreenshots directory {directoryInfo.FullName}", e);
						throw;
					}
					Log.Info($"Successfully deleted MagnetoScreenshots directory {directoryInfo.FullName}");
					return;
				}
			});

			// A newly constructed CancellationToken can never be cancelled, so once the work is
			// scheduled nothing here can stop it.
			return TaskHelper.RunOnThreadPool(taskBody, new CancellationToken());
		}
	}
}
