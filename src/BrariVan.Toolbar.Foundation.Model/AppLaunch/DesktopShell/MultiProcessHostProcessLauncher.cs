/*
 * Starts the multi-process host as a child process and awaits the creator's initialization step.
 * Run builds command-line parameters for the host with a fresh instance id and its own log folder.
 * It checks those parameters and adds the workspaces flag when settings enable it. It then
 * launches the host executable and returns the running process.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.CommandLine;
using BrariVan.Toolbar.Foundation.Processes;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    internal sealed class MultiProcessHostProcessLauncher : IMultiProcessHostProcessLauncher
    {
        /// <summary>
        /// Parameter name passed to the host; it is set to true only when workspaces are enabled
        /// and left out otherwise.
        /// </summary>
        public const string MagnetoEnableWorkspaces = "magneto.enableWorkspaces";

        private static readonly ILog Log = LogManager.GetLogger<MissionControlProcessLauncher>();

        private readonly ICommandLineParametersProvider _commandLineParametersProvider;
        private readonly ISubProcessCreator _subProcessCreator;
        private readonly IMagnetoSettingsProvider _magnetoSettingsProvider;
        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;

        public MultiProcessHostProcessLauncher(
            ICommandLineParametersProvider commandLineParametersProvider,
            IToolbarDirectoriesProvider toolbarDirectoriesProvider,
            ISubProcessCreator subProcessCreator,
            IMagnetoSettingsProvider magnetoSettingsProvider)
        {
            _commandLineParametersProvider = commandLineParametersProvider;
            _subProcessCreator = subProcessCreator;
            _magnetoSettingsProvider = magnetoSettingsProvider;
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
        }

        public async Task<IProcess> Run()
        {
            var launchParameters = await _commandLineParametersProvider.CreateLaunchParameters(
                "MPHOST",
                AppType.DotNet,
                Guid.NewGuid().ToString(),
                logDirectory: Path.Combine(_toolbarDirectoriesProvider.ToolbarLogDirectory, "MPHOST"));

            // The host must not be started with an ambassador instance id; finding one aborts the
            // launch before any process is created.
            if (launchParameters.ContainsKey("ambassadorInstanceId"))
            {
                throw new InvalidOperationException("Multi process host start parameters should not contain ambassadorInstanceId parameter");
            }

            if (await _magnetoSettingsProvider.AreWorkspacesEnabled())
            {
                launchParameters[MagnetoEnableWorkspaces] = "true";
            }

            Log.InfoFormat("Multi process host is launching");

            // ConfigureAwait(false) applies only to this last await, so the closing log and return
            // may run on a thread-pool thread; the earlier awaits keep the caller's context.
            var longLivedProcess = await _subProcessCreator.CreateAndWaitForInitialize(_toolbarDirectoriesProvider.MultiProcessHostFilePath, launchParameters.ToCommandLine())
                .ConfigureAwait(false);

            Log.InfoFormat("Multi process host launch operation has been completed");

            return longLivedProcess;
        }
    }
}
