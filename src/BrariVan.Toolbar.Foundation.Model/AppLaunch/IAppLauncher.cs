/*
 * Launches from a launch message and returns the running application. The cancellation token
 * defaults to CancellationToken.None, so callers may leave it out.
 */
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    public interface IAppLauncher
    {
        Task<IRunningApplication> LaunchAsync(
            ILaunchMessage launchMessage,
            CancellationToken cancellationToken = default(CancellationToken));
    }
}
