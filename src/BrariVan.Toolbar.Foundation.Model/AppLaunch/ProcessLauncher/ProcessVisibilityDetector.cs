using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Processes;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.ProcessLauncher
{
	/// <summary>
	/// Polls the process until it has a main window; a process that exits first fails the wait
	/// with its exit code.
	/// </summary>
	internal sealed class ProcessVisibilityDetector : IProcessVisibilityDetector
	{
		private static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(100);

		public async Task WaitForAppVisible(IProcess process)
		{
			while (process.MainWindowHandle == IntPtr.Zero)
			{
				if (process.HasExited)
				{
					throw new ProcessClosedWhileLaunchingException(unchecked((uint)process.ExitCode));
				}

				await Task.Delay(PollInterval).ConfigureAwait(false);
			}
		}
	}
}
