using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.Analytic;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchAs
{
    /// <summary>
    /// Service to launch any of Toolbar applications from another Toolbar Application.
    /// </summary>
    public interface ILaunchAsService
    {
        /// <summary>
        /// Launch one of Toolbar Application
        /// </summary>
        /// <param name="launchable">The application to launch</param>
        /// <param name="referrer">referrer</param>
        /// <param name="session">session of running/launching application</param>
        Task LaunchAppAs(ILaunchable launchable, LaunchReferrer referrer, ISession session);
    }
}
