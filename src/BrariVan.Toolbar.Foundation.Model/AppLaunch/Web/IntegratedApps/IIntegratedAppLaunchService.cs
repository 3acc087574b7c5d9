/*
 * Launches integrated pages such as app info, the app market, password change and
 * security-question change. Each method reports failure through a returned Exception.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.Analytic;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web.IntegratedApps
{
    public interface IIntegratedAppLaunchService
    {
        Task<Exception> LaunchAppInfo(LaunchReferrer referrer, IToolbarApp app);

        /// <summary>
        /// Awaiting the outer task yields a second task, whose result is the launch's exception, if
        /// any.
        /// </summary>
        Task<Task<Exception>> StartLaunchAppMarket(LaunchReferrer referrer);

        Task<Exception> LaunchChangePassword(LaunchReferrer referrer);

        Task<Exception> LaunchChangeSecurityQuestions(LaunchReferrer referrer);
    }
}
