/*
 * Opens the app market and pages through it, using a launch service made fresh for each call. Each
 * page first looks up the app market in the apps cache, then checks the page address. Only then
 * does it build an AppMarketBasedIntegratedApp around the app market and launch it. Problems found
 * here come back as the task's Exception rather than being thrown.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web.IntegratedApps
{
    /// <summary>
    /// Opens the app market, and pages shown through it (an app's details, the environment's
    /// change password and security questions pages), as web apps built on the app market app.
    /// Each page has a key of its own, so it opens beside a running app market rather than in it.
    /// Failures, a missing app market or page address included, come back as the result exception.
    /// </summary>
    internal sealed class IntegratedAppLaunchService : IIntegratedAppLaunchService
    {
        private const string AppMarketAppKey = "APP0";

        private static readonly ILog Log = LogManager.GetLogger<IntegratedAppLaunchService>();

        private readonly IAppsCache _appsCache;
        private readonly IToolbarContext _toolbarContext;
        private readonly Func<ILaunchService> _launchServiceFactory;

        public IntegratedAppLaunchService(IAppsCache appsCache, IToolbarContext toolbarContext, Func<ILaunchService> launchServiceFactory)
        {
            _appsCache = appsCache;
            _toolbarContext = toolbarContext;
            _launchServiceFactory = launchServiceFactory;
        }

        public Task<Exception> LaunchAppInfo(LaunchReferrer referrer, IToolbarApp app)
        {
            // The key is the app market key, then "-INFO-", then the app's key. An app with key
            // X12 gets APP0-INFO-X12, so each app's info page is a separate app.
            return LaunchPage(referrer, app.MoreInfoUrl, app.DisplayName, AppMarketAppKey + "-INFO-" + app.AppKey);
        }

        /// <summary>
        /// The outer task completes once the launch has started, and the inner task carries the
        /// launch result. With no app market, the inner task is already complete with the error.
        /// </summary>
        public async Task<Task<Exception>> StartLaunchAppMarket(LaunchReferrer referrer)
        {
            var appMarket = GetAppMarket(out var error);
            if (appMarket == null)
            {
                return Task.FromResult(error);
            }

            return await _launchServiceFactory().StartAppLaunchWithErrorHandling(appMarket, new LaunchParameters(referrer)).ConfigureAwait(false);
        }

        public Task<Exception> LaunchChangePassword(LaunchReferrer referrer)
        {
            // A missing location, environment or address anywhere in the chain yields a null
            // address, which LaunchPage turns into an error.
            return LaunchPage(referrer, _toolbarContext.Location?.Environment?.ChangePasswordUri?.AbsoluteUri, "Change password", AppMarketAppKey + "-CHANGE-PASSWORD");
        }

        public Task<Exception> LaunchChangeSecurityQuestions(LaunchReferrer referrer)
        {
            return LaunchPage(referrer, _toolbarContext.Location?.Environment?.SetSecurityQuestionUrl?.AbsoluteUri, "Security questions", AppMarketAppKey + "-SECURITY-QUESTIONS");
        }

        private Task<Exception> LaunchPage(LaunchReferrer referrer, string url, string title, string appKey)
        {
            // The app market is checked first, so when both it and the address are missing, the
            // caller sees the app market error.
            var appMarket = GetAppMarket(out var error);
            if (appMarket == null)
            {
                return Task.FromResult(error);
            }

            if (string.IsNullOrEmpty(url))
            {
                return Task.FromResult<Exception>(new InvalidOperationException($"No address to open '{title}' at"));
            }

            Log.InfoFormat("Opening '{0}' at '{1}' through the app market", title, url);
            var page = new AppMarketBasedIntegratedApp(appMarket, url, true, title, title, appKey);
            return _launchServiceFactory().LaunchAppWithErrorHandling(page, new LaunchParameters(referrer));
        }

        private IWebApp GetAppMarket(out Exception error)
        {
            var appMarket = _appsCache.GetAppOrNull(AppMarketAppKey) as IWebApp;
            // An app that has the key but is not an IWebApp also counts as missing, since the as
            // cast gives null.
            error = appMarket == null ? new InvalidOperationException($"The app market ({AppMarketAppKey}) is not among the user's apps") : null;
            return appMarket;
        }
    }
}
