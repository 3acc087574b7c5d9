/*
 * Builds ProcessStartInfo from a launch request and starts the process on the thread pool.
 * Standard input is redirected only when the request has input text, and output and error both
 * only when it has an output action. After the start, the readers go to that action, and then the
 * input text is written and flushed. The description returned wraps the process and keeps the
 * input writer open for the caller; the writer is null when input was not redirected.
 */
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Processes;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.ProcessLauncher
{
	/// <summary>
	/// Starts app processes: the request's variables join the child's environment, the standard
	/// input text is written to the child, and its output and error readers go to the request's action.
	/// </summary>
	internal sealed class AppProcessLauncher : IAppProcessLauncher
	{
		private static readonly ILog Log = LogManager.GetLogger<AppProcessLauncher>();

		public async Task<IProcessDescription> Start(IProcessLaunchRequest launchRequest)
		{
			// UseShellExecute must be false for the redirections and environment variables to take
			// effect. Null arguments or a null directory become empty, and an empty directory
			// starts the child in the current directory.
			var startInfo = new ProcessStartInfo(launchRequest.FileName, launchRequest.Arguments ?? string.Empty)
			{
				WorkingDirectory = launchRequest.WorkingDirectory ?? string.Empty,
				UseShellExecute = false,
				CreateNoWindow = launchRequest.CreateNoWindow,
				RedirectStandardInput = launchRequest.StandardInput != null,
				RedirectStandardOutput = launchRequest.StandardOutputAction != null,
				RedirectStandardError = launchRequest.StandardOutputAction != null
			};
			if (launchRequest.EnvironmentVariables != null)
			{
				foreach (var variable in launchRequest.EnvironmentVariables)
				{
					// The indexer adds or overwrites, so a request variable replaces an inherited
					// one of the same name, and a later duplicate key wins.
					startInfo.EnvironmentVariables[variable.Key] = variable.Value;
				}
			}

			Log.DebugFormat("Starting process '{0}' in '{1}'", startInfo.FileName, startInfo.WorkingDirectory);
			// Process.Start can block, so it runs on the thread pool rather than on the caller's
			// thread.
			var process = await TaskHelper.ScheduleOnThreadPool(() => Process.Start(startInfo)).ConfigureAwait(false);

			if (launchRequest.StandardOutputAction != null)
			{
				launchRequest.StandardOutputAction(process.StandardOutput, process.StandardError);
			}
			StreamWriter standardInput = null;
			if (launchRequest.StandardInput != null)
			{
				standardInput = process.StandardInput;
				await standardInput.WriteAsync(launchRequest.StandardInput).ConfigureAwait(false);
				await standardInput.FlushAsync().ConfigureAwait(false);
			}

			return new ProcessDescription(new ProcessWrapper(process), standardInput);
		}

		public Task<Process> Start(string path)
		{
			return TaskHelper.ScheduleOnThreadPool(() => Process.Start(path));
		}

		private sealed class ProcessDescription : IProcessDescription
		{
			public ProcessDescription(IProcess process, StreamWriter standardInput)
			{
				Process = process;
				StandardInput = standardInput;
			}

			public IProcess Process { get; }

			public StreamWriter StandardInput { get; }
		}
	}
}
