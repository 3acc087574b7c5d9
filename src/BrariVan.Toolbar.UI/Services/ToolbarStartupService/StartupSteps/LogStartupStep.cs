/*
 * Writes three info lines synchronously: the version and session id, the command line with secrets
 * masked, and the OS, process bitness and CLR version. It returns a completed task.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.CommandLine;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    /// <summary>
    /// Writes what this start runs as into the log: version, session, command line (passwords and
    /// session cookies hidden), OS and runtime.
    /// </summary>
    internal sealed class LogStartupStep : IStartupStep
    {
        private static readonly ILog Log = LogManager.GetLogger<LogStartupStep>();
        private readonly IToolbarVersionProvider _toolbarVersionProvider;

        public LogStartupStep(IToolbarVersionProvider toolbarVersionProvider)
        {
            _toolbarVersionProvider = toolbarVersionProvider;
        }

        public string Description => "Log startup";

        /// <summary>
        /// Nothing here awaits, so the method is not async and returns Task.CompletedTask.
        /// </summary>
        public Task Perform(StartupContext startupContext)
        {
            Log.InfoFormat("Toolbar {0} starting, session {1}", _toolbarVersionProvider.Version, startupContext.ToolbarContext.ToolbarSessionId);
            // The two masking extensions are chained. Passwords are masked first, then that result
            // is passed to the cookie masking.
            Log.InfoFormat("Command line: {0}", Environment.CommandLine.ObfuscatePasswords().ObfuscateSensitiveCookies());
            // Environment.Version is the runtime version of the running CLR, and Is64BitProcess is
            // about this process, not the OS.
            Log.InfoFormat("OS: {0}, 64-bit process: {1}, CLR: {2}", Environment.OSVersion, Environment.Is64BitProcess, Environment.Version);
            return Task.CompletedTask;
        }
    }
}
