/*
 * Adapts runtime-update progress steps into splash screen statuses, forwarding only three of them.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
	using System;

	using BrariVan.Toolbar.Foundation.Model;

	/// <summary>
	/// Handles <see cref="IProgressStatus"/> and converts it into <see cref="ProgressStatus"/>
	/// </summary>
	internal sealed class RuntimeInstallationProgress : IProgress<IProgressStatus>
	{
		private readonly IProgress<IProgressStatus> _inner;

		public RuntimeInstallationProgress(IProgress<IProgressStatus> inner)
		{
			_inner = inner;
		}

		public void Report(IProgressStatus value)
		{
			// Checking and installing map to fixed statuses; downloading carries its percentage,
			// with a missing percentage reported as 0; any other step is dropped without
			// reporting.
			switch (value.CurrentStep)
			{
				case ProgressStep.BacklendToolbarRuntimeUpdate_CheckingForUpdate:
					_inner.Report(ProgressStatus.CheckingForRuntimeUpdate);
					break;
				case ProgressStep.BacklendToolbarRuntimeUpdate_InstallingRuntime:
					_inner.Report(ProgressStatus.InstallingRuntime);
					break;
				case ProgressStep.BacklendToolbarRuntimeUpdate_DownloadingUpdate:
					_inner.Report(ProgressStatus.RunetimeDownloadProgress(value.ProgressPercentage ?? 0));
					break;
				default:
					return;
			}
		}
	}
}
