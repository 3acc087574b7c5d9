using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle;
using BrariVan.Toolbar.Foundation.Processes;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto
{
    /// <summary>
    /// Launches Magneto bundles. If a process is already running, both overloads attach to it
    /// rather than starting a new one.
    /// </summary>
    public interface IMagnetoBundleRepository
    {
        /// <summary>
        /// Starts or attaches to a running Magneto process.
        /// </summary>
        Task<IMagnetoBundleRunningApplication> LaunchBundle(
            IMagnetoAppLaunchMessage magnetoAppLaunchMessage,
            IProgress<IProgressStatus> progress,
            CancellationToken cancellationToken);

        /// <summary>
        /// Starts or attaches to a running Magneto process.
        /// </summary>
        Task<IMagnetoBundleRunningApplication> LaunchBundle(
            ILaunchMessage bundleLaunchMessage,
            IProgress<IProgressStatus> progress = null,
            CancellationToken cancellationToken = default);
    }
}
