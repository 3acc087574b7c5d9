/*
 * Starts progress reporting for a launch message and returns a disposable tracker for the caller
 * to dispose.
 */
using BrariVan.Toolbar.Applications.Contracts;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    public interface ISplashScreenProgressTrackerFactory
    {
        Task<ISplashScreenProgressTracker> StartProgressReporting(ILaunchMessage launchMessage);
    }
}
