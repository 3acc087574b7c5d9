/*
 * Maps installation progress to a progress status: downloading keeps its percentage, installing
 * becomes a fixed status without one, and any other state throws ArgumentOutOfRangeException.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Model.Update
{
	public static class InstallationProgressConverter
	{
		public static IProgressStatus Convert(IInstallationProgress installationProgress)
		{
			switch (installationProgress.InstallationState)
			{
				case InstallationState.Downloading:
					return ProgressStatus.DownloadProgress(installationProgress.Percentage);
				case InstallationState.Installing:
					return ProgressStatus.InstallingNewVersion;

				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
