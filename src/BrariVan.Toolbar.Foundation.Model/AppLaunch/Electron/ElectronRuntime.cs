/*
 * Pairs one executable name with one runtime package, so each launch request becomes a single
 * StartAsync call on that package with the executable as its entry point; both fields are
 * read-only, so one instance serves repeated launches.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.Packages;
using BrariVan.Toolbar.Foundation.Processes;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Electron
{
    /// <summary>
    /// Starts processes with a fixed runtime executable taken from an installed runtime package.
    /// </summary>
    internal sealed class ElectronRuntime : IElectronRuntime
    {
        /// <summary>
        /// ElectronRuntimeCache supplies electron.exe here when the package location names no
        /// executable.
        /// </summary>
        private readonly string _runtimeExecutable;
        private readonly IPackage _runtimePackage;

        public ElectronRuntime(string runtimeExecutable, IPackage runtimePackage)
        {
            _runtimeExecutable = runtimeExecutable;
            _runtimePackage = runtimePackage;
        }

        /// <summary>
        /// Forwards every launch parameter unchanged to the runtime package.
        /// </summary>
        public async Task<IProcess> Launch(ElectronRuntimeLaunchParameters launchParameters)
        {
            // Any fault from StartAsync reaches the caller unchanged; ConfigureAwait(false) avoids
            // resuming on the caller's context.
            return await _runtimePackage.StartAsync(
                entryPoint: _runtimeExecutable,
                parameters: launchParameters.Arguments,
                workingDir: launchParameters.WorkingDirectory,
                environmentVariables: launchParameters.EnvironmentVariables,
                standardInput: launchParameters.StandardInput,
                runUnderToolbarJobObject: launchParameters.RunUnderToolbarJobObject,
                standardOutputAction: launchParameters.StandardOutputAction)
                .ConfigureAwait(false);
        }
    }
}
