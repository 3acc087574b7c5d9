/*
 * Starts a subprocess and completes only when the subprocess reports that it has initialized. A
 * new named manual-reset event is created before the start, and its name is passed to the
 * subprocess, which sets it through SubProcessInitializeMarker. A thread-pool wait turns that set
 * into a task, which is raced against the process exit. The path overload only builds the start
 * info and delegates to the factory overload.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.Processes
{
    /// <summary>
    /// Starts a subprocess with a fresh named wait handle and completes once the subprocess sets
    /// it (SubProcessInitializeMarker). Fails when the subprocess exits first.
    /// </summary>
    public class SubProcessCreator : ISubProcessCreator
    {
        private static readonly ILog Log = LogManager.GetLogger<SubProcessCreator>();

        public Task<IProcess> CreateAndWaitForInitialize(string path, string args, IDictionary<string, string> environmentVariables = null)
        {
            return CreateAndWaitForInitialize(waitHandlerName =>
            {
                // Example: args "-x" give "-x {WaitHandlerArgumentName}={name}" with the GUID as
                // name; null or empty args give only the wait handler argument, without a leading
                // space.
                var startInfo = new ProcessStartInfo(path)
                {
                    Arguments = string.IsNullOrEmpty(args)
                        ? $"{SubProcessCreationConstants.WaitHandlerArgumentName}={waitHandlerName}"
                        : $"{args} {SubProcessCreationConstants.WaitHandlerArgumentName}={waitHandlerName}",
                    UseShellExecute = false
                };
                if (environmentVariables != null)
                {
                    foreach (var variable in environmentVariables)
                    {
                        // EnvironmentVariables takes effect only with UseShellExecute false; a
                        // given value replaces an inherited variable of the same name.
                        startInfo.EnvironmentVariables[variable.Key] = variable.Value;
                    }
                }

                Log.InfoFormat("Starting {0} {1}", path, startInfo.Arguments);
                return Task.FromResult<IProcess>(new ProcessWrapper(Process.Start(startInfo)));
            });
        }

        public async Task<IProcess> CreateAndWaitForInitialize(Func<string, Task<IProcess>> processFactory)
        {
            // A fresh GUID gives each start its own event name, so concurrent starts never set
            // each other's event.
            var waitHandlerName = Guid.NewGuid().ToString();
            // Created before the process starts so the subprocess can open it; manual reset keeps
            // it set, so a set that happens before the wait is registered is still seen.
            using (var waitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, waitHandlerName))
            {
                var initialized = new TaskCompletionSource<bool>();
                var registration = ThreadPool.RegisterWaitForSingleObject(waitHandle, (state, timedOut) => initialized.TrySetResult(true), null, Timeout.Infinite, true);
                try
                {
                    var process = await processFactory(waitHandlerName).ConfigureAwait(false);
                    var exited = process.WaitForExit();
                    // Whichever task completes first decides: an exit before the set is an error
                    // carrying the exit code, and a set counts even if the process exits right
                    // after.
                    if (await Task.WhenAny(initialized.Task, exited).ConfigureAwait(false) != initialized.Task)
                    {
                        throw new InvalidOperationException($"Process {process.ProcessName} exited with code {process.ExitCode} before it was initialized");
                    }

                    Log.InfoFormat("Process {0} initialized", process.Id);
                    return process;
                }
                finally
                {
                    // Unregistered before the using disposes the handle, so the wait does not
                    // outlive it.
                    registration.Unregister(null);
                }
            }
        }
    }
}
