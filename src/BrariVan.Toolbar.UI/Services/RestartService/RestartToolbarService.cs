/*
 * Restarts the toolbar by giving the shutdown service a launch callback to run as part of a
 * confirmed shutdown. The callback picks the executable in the new or default execution directory.
 * It rebuilds the current command line without UriAction, adding the recorded update duration and
 * target version, and lets an optional modifier rewrite the list. It then releases the running
 * application's synchronization objects and starts the new process. Launch errors are logged and
 * swallowed, so the shutdown continues even if no new instance starts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.Foundation.UI.Framework;
using BrariVan.Toolbar.Foundation.UserSettings;
using BrariVan.Toolbar.Model.Monitoring;
using BrariVan.Toolbar.Model.RestartService;

namespace BrariVan.Toolbar.UI.Services.RestartService
{
    internal class RestartToolbarService : IRestartToolbarService
    {
        private static readonly ILog Log = LogManager.GetLogger<RestartToolbarService>();

        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        private readonly IShutdownService _shutdownService;
        private readonly IProcessFactory _processFactory;
        private readonly IToolbarStatisticsReader _toolbarStatisticsReader;

        public RestartToolbarService(
            IToolbarDirectoriesProvider toolbarDirectoriesProvider,
            IShutdownService shutdownService,
            IProcessFactory processFactory,
            IToolbarStatisticsReader toolbarStatisticsReader)
        {
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
            _shutdownService = shutdownService;
            _processFactory = processFactory;
            _toolbarStatisticsReader = toolbarStatisticsReader;
        }

        /// <summary>
        /// Virtual, so a subclass can supply other arguments; Skip(1) drops the first element of
        /// Environment.GetCommandLineArgs, which is the program itself.
        /// </summary>
        protected virtual IEnumerable<string> CommandLineArgs
        {
            get
            {
                return Environment.GetCommandLineArgs().Skip(1);
            }
        }

        /// <summary>
        ///     Asynchronously restarts the Toolbar NG application.
        /// </summary>
        /// <param name="reason">The reason for the restart.</param>
        /// <param name="useNewFolder">If set to <c>true</c> start application from new directory.</param>
        /// <param name="targetVersion">Update target version</param>
        /// <param name="shutdownMethod">Shutdown method to be used.</param>
        /// <param name="shutdownConfirmedAction">Called after confirmation of shutdown.</param>
        /// <param name="argumentsModificator">Modificator of the following toolbar arguments.</param>
        /// <returns>
        ///     A task that represents the asynchronous restart operation.
        /// </returns>
        public async Task RestartAsync(ShutdownReason reason, bool useNewFolder, string targetVersion, ShutdownMethod shutdownMethod, Action<bool> shutdownConfirmedAction = null, Func<List<string>, List<string>> argumentsModificator = null)
        {
            Log.InfoFormat("Restarting Toolbar. Use new folder = {0}", useNewFolder);

            // Deferred rather than run here; the shutdown service decides whether and when to
            // invoke it.
            Func<Task> shutdownConfirmed = () => LaunchNewProcess(useNewFolder, targetVersion, argumentsModificator);
            await _shutdownService.ShutdownWithConfirmationAsync(reason, shutdownMethod, shutdownConfirmed, shutdownConfirmedAction);
        }

        private async Task LaunchNewProcess(bool useNewFolder, string targetVersion, Func<List<string>, List<string>> argumentsModificator = null)
        {
            try
            {
                var executionDirectory = useNewFolder ? _toolbarDirectoriesProvider.NewExecutionDirectory : _toolbarDirectoriesProvider.DefaultExecutionDirectory;

                var executableName = _toolbarDirectoriesProvider.ExecutableFileName;
                var executablePath = Path.Combine(
                    executionDirectory,
                    executableName);

                Log.InfoFormat("Restarting Toolbar from path '{0}'", executablePath);

                // Materialized into a List because the optional modifier takes and returns
                // List<string>.
                var arguments = GetArguments(targetVersion).ToList();

                if (argumentsModificator != null)
                {
                    arguments = argumentsModificator(arguments);
                }

                // Arguments are joined with single spaces and no quoting is added here, so any
                // quoting must already be in the list.
                var startInfo = new ProcessStartInfo(executablePath)
                {
                    WorkingDirectory = executionDirectory,
                    Arguments = string.Join(" ", arguments)
                };

                Log.DebugFormat("Releasing single instance mutex.");

                // The synchronization objects are released before the new process starts, so the
                // new instance does not find them still held while this one shuts down. The check
                // covers the case where no WPF Application exists.
                if (Application.Current != null)
                {
                    ((InstanceAwareApplication)Application.Current).TryDisposeSynchronizationObjects();
                }

                Log.DebugFormat("Starting new Toolbar process.");

                await _processFactory.StartAsync(startInfo);

                Log.DebugFormat("New Toolbar process started. Shutting down current instance.");
            }
            catch (Exception ex)
            {
                // Shutdown needs to proceed!
                Log.Error("Error occured during attempt to launch new toolbar instance on restart", ex);
            }
        }

        private IEnumerable<string> GetArguments(string targetVersion)
        {
            var cmdArgs = new List<string>(CommandLineArgs);
            // The restarted process does not receive the UriAction argument of the current run.
            cmdArgs = CommandLineArgumentsHelper.RemoveArgument(cmdArgs, "UriAction");
            var recordedUpdateDuration = _toolbarStatisticsReader.ReadToolbarUpdateDuration();
            // Only a positive duration is written; zero or negative leaves any
            // RecordedUpdateDuration already on the command line unchanged.
            if (recordedUpdateDuration > TimeSpan.FromMilliseconds(0))
            {
                cmdArgs = CommandLineArgumentsHelper.AddOrUpdateArgument(
                    cmdArgs,
                    "RecordedUpdateDuration",
                    recordedUpdateDuration);
            }

            // A null target version keeps whatever TargetVersion argument the current command line
            // carried.
            if (targetVersion != null)
            {
                cmdArgs = CommandLineArgumentsHelper.AddOrUpdateArgument(
                    cmdArgs,
                    "TargetVersion",
                    targetVersion);
            }

            return cmdArgs;
        }
    }
}
