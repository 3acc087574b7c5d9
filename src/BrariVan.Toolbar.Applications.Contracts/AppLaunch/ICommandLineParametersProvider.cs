using BrariVan.Toolbar.Applications.Contracts.AppLaunch.CommandLine;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Java;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Web;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.Foundation.Proxy;
using BrariVan.Toolbar.Foundation.Time;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch
{
    /// <summary>
    /// Provides the appropriate command line parameters for
    /// any type of application launch
    /// </summary>
    public interface ICommandLineParametersProvider 
    {
        /// <summary>
        /// Creates the command line parameters for launching an application.
        /// </summary>
        /// <param name="launchMessage">The launch message.</param>
        /// <returns></returns>
        Task<Dictionary<string, string>> CreateLaunchParameters(ILaunchMessage launchMessage);

        /// <summary>
        /// Creates the command line parameters for launching an app. Unlike <see cref="CreateLaunchParameters(BrariVan.Toolbar.Applications.Contracts.AppLaunch.ILaunchMessage)"/>
        /// it only requires data necessary for the app to be successfully launched rather than the whole launch message.
        /// </summary>
        /// <param name="appKey">The app key.</param>
        /// <param name="appType">The app type.</param>
        /// <param name="appInstanceId">The app instance id.</param>
        /// <param name="appLocationUrl">The url of the location being launched. Can be empty.</param>
        /// <param name="logDirectory">The log directory of the application being launched. Can be empty.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="lastLoginTime">The last login time.</param>
        /// <param name="appVersion">The version of the app.</param>
        /// <param name="launchReferrer">The launch referrer.</param>
        /// <returns></returns>
        Task<Dictionary<string, string>> CreateLaunchParameters(string appKey, AppType appType,string appInstanceId ,string appLocationUrl = null, string logDirectory = null, string userName = null,
                                                              DateTimeOffset? lastLoginTime = null, string appVersion = null, LaunchReferrer launchReferrer = LaunchReferrer.Toolbar);

        /// <summary>
        /// Builds parameters for the NG Lite variant of a launch; unlike the overloads above it
        /// takes the user name explicitly alongside the full launch message.
        /// </summary>
        Task<Dictionary<string, string>> CreateNGLiteLaunchParameters(ILaunchMessage launchMessage, string userName);
    }
}
