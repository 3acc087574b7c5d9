/*
 * Runs a full host-side check against a client process. It first builds the host checker, which
 * fills in the parameters, then starts the client with those parameters on its command line. It
 * waits up to 30 seconds for the checks, then waits for the client to exit and kills it if it is
 * still running after 10 seconds. The order matters, because the client can only be given values
 * that the host checker has already written.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.IpcChecker.IpcChecks;

namespace BrariVan.Toolbar.IpcChecker
{
    internal class IpcChecksHostLauncher : IIpcChecksHostLauncher
    {
        public async Task<Tuple<string, string>[]> Launch(string executableCheckerPath, CheckIpcParams communicationParams, Func<Task<IComponentsHostIpcChecker>> hostIpcCheckerFactory)
        {
            // The factory must run before the process starts, because component initialization
            // writes into communicationParams the names the client needs.
            using (var hostIpcChecker = await hostIpcCheckerFactory().ConfigureAwait(false))
            {
                using (var process = await StartIpcClientProcess(executableCheckerPath, communicationParams).ConfigureAwait(false))
                {
                    // This 30-second token bounds the whole PerformCheck call for every host
                    // component.
                    var cancellationTokenSource = new CancellationTokenSource(PerformChecksTimeout);
                    // If the check throws or is cancelled, the exit wait is skipped, and leaving
                    // the using blocks disposes both the process wrapper and the host checker.
                    var ipcChecksResult = await hostIpcChecker.PerformCheck(cancellationTokenSource.Token).ConfigureAwait(false);
                    Log.Info("All communication checks successfully completed");
                    await WaitTheProcessToExit(process).ConfigureAwait(false);
                    return ipcChecksResult;
                }
            }
        }

        /// <summary>
        /// Process creation runs on the thread pool so the awaiting caller is not blocked. The
        /// foundation's JobObject ProcessStarter starts the process with handle inheritance
        /// switched on.
        /// </summary>
        private static Task<IProcess> StartIpcClientProcess(string executableCheckerPath, CheckIpcParams communicationParams)
        {
            return TaskHelper.RunOnThreadPool(() =>
            {
                var arguments = communicationParams.ToCommandLineArguments();
                var processStartInfo = new ProcessStartInfo(executableCheckerPath, arguments) {UseShellExecute = false};
                Log.Info("Launching ipc client process " + executableCheckerPath + " with params " + arguments);
                var processStarter = new Foundation.JobObject.ProcessStarter();
                processStarter.Start(processStartInfo, inheritHandles: true);
                return processStarter.Process;
            });
        }

        /// <summary>
        /// There are three outcomes: the process had already exited, which is logged as a warning;
        /// it exits within 10 seconds, and its code is logged; or it is still running after the
        /// timeout and is killed. The second HasExited check covers a client that exits just as the
        /// timeout fires.
        /// </summary>
        private async Task WaitTheProcessToExit(IProcess process)
        {
            Log.Info("Waiting the process to exit");
            if (process.HasExited)
            {
                Log.Warn($"Process is already exited with {process.ExitCode}");
                return;
            }

            try
            {
                var exitCode = await TaskHelper.TimeoutAfter(process.WaitForExit(), WaitClientProcessToExitTimeout).ConfigureAwait(false);
                Log.Info($"The process has exited with {exitCode} code");
            }
            catch (TimeoutException exception)
            {
                if (process.HasExited)
                {
                    Log.Warn($"Process is already exited with {process.ExitCode} code without sending exit signal");
                    return;
                }

                Log.Warn($"Process haven't exited for {WaitClientProcessToExitTimeout}. Killing process manually", exception);
                process.Kill();
            }
        }

        private static readonly ILog Log = LogManager.GetLogger<IpcChecksHostLauncher>();
        private static readonly TimeSpan PerformChecksTimeout = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan WaitClientProcessToExitTimeout = TimeSpan.FromSeconds(10);
    }
}
