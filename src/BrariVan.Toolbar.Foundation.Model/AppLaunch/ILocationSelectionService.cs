/*
 * Asks the user to choose among location options for a named app and returns the response
 * asynchronously. It uses the splash screen progress tracker and a cancellation token while
 * waiting.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    public interface ILocationSelectionService
    {
        Task<LocationSelectionResponse> AskUserToSelectLocation(string appName, IEnumerable<AppLocation> locationOptions,
            ISplashScreenProgressTracker progressTracker, CancellationToken cancellationToken);
    }
}
