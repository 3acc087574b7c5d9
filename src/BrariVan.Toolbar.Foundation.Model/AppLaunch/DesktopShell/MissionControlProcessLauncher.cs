/*
 * Launches Magneto mission control inside the toolbar process. It builds launch parameters for a
 * fixed app id with a fresh instance id and rejects them if they carry an ambassador instance id.
 * It then boots an in-process bootstrapper with the execution directory, those parameters and the
 * toolbar's service provider. The handle that boot produces is returned.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation;
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.Magneto.MissionControl.Integration;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    internal sealed class MissionControlProcessLauncher : IMissionControlProcessLauncher
    {
        private static readonly ILog Log = LogManager.GetLogger<MissionControlProcessLauncher>();

        private readonly ICommandLineParametersProvider _commandLineParametersProvider;
        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        /// <summary>
        /// Passed to mission control at boot, which is how mission control reaches the toolbar's
        /// services.
        /// </summary>
        private readonly IDesktopShellServiceProvider _toolbarForMissionControlServiceFacade;

        public MissionControlProcessLauncher(
            ICommandLineParametersProvider commandLineParametersProvider,
            IToolbarDirectoriesProvider toolbarDirectoriesProvider,
            IDesktopShellServiceProvider toolbarForMissionControlServiceFacade)
        {
            _commandLineParametersProvider = commandLineParametersProvider;
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
            _toolbarForMissionControlServiceFacade = toolbarForMissionControlServiceFacade;
        }

        /// <summary>
        /// Each call builds fresh parameters and a new bootstrapper, and no state is kept between
        /// calls.
        /// </summary>
        public async Task<IMissionControlForToolbarServiceFacade> Run()
        {
            // A fresh GUID per launch gives each boot its own instance id.
            var startParameters = await _commandLineParametersProvider.CreateLaunchParameters(
                "TBWMNG",
                AppType.DotNet,
                Guid.NewGuid().ToString());

            // Mission control must not be started as an ambassador.
            if (startParameters.ContainsKey("ambassadorInstanceId"))
            {
                // Thrown before any boot work, so a rejected launch leaves nothing started.
                throw new InvalidComObjectException("Mission control start parameters should not contain ambassadorInstanceId parameter");
            }

            Log.InfoFormat("Magneto mission control is launching");

            // Boots inside this process, not as a child, with the toolbar's services handed to it.
            var missionControlHandle = await new InProcessMissionControlBootstrapper().Boot(
                _toolbarDirectoriesProvider.ExecutionDirectory,
                startParameters,
                _toolbarForMissionControlServiceFacade).ConfigureAwait(false);

            // Because the boot was awaited with ConfigureAwait(false), this log and the return may
            // run on a pool thread rather than the caller's context.
            Log.InfoFormat("Magneto mission control launch operation has been completed");

            return missionControlHandle;
        }
    }
}
