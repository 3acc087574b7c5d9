/*
 * Runs the integrated launch service against an apps cache, toolbar context and launch service
 * that the test configures. The context supplies the change password address through its location
 * and environment. The launch service records each launch and reports success, so anything a test
 * sees as a failure comes from the service's own checks. A test calls the service, then reads
 * _launched to see which app was built, at which address and with which referrer.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Configuration.Locations;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web.IntegratedApps;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Tests.Foundation;
using Xunit;

namespace BrariVan.Tests.AppLaunch
{
    // The app market's pages (an app's details, change password, security questions) open as web
    // apps built on the user's app market app, through the launch service; failures come back as
    // the result.
    public class IntegratedAppLaunchTests
    {
        /// <summary>
        /// Launches in call order, each holding the launchable and the parameters that reached
        /// LaunchAppWithErrorHandling. Tests index it by position, so a test's first launch is
        /// entry 0.
        /// </summary>
        private readonly List<KeyValuePair<ILaunchable, LaunchParameters>> _launched = new List<KeyValuePair<ILaunchable, LaunchParameters>>();
        /// <summary>
        /// The service holds this object rather than a copy of its answers, so GetAppOrNull can be
        /// set after CreateService. The second test does that when it adds the app market between
        /// its checks.
        /// </summary>
        private readonly ToolbarUpdaterTests.Fake<IAppsCache> _apps = new ToolbarUpdaterTests.Fake<IAppsCache>();

        private IntegratedAppLaunchService CreateService()
        {
            // Only the change password address is given. No security questions address is set, and
            // the second test expects that page to fail even once the app market exists.
            var environment = new ToolbarUpdaterTests.Fake<IEnvironment>().Returns("ChangePasswordUri", new Uri("https://sso.test/password/change"));
            var location = new ToolbarUpdaterTests.Fake<ILocation>().Returns("Environment", environment.Object);
            var context = new ToolbarUpdaterTests.Fake<IToolbarContext>().Returns("Location", location.Object);
            // Every launch answers with a null exception, meaning success. A non-null result from
            // the service therefore never comes from here.
            var launchService = new ToolbarUpdaterTests.Fake<ILaunchService>().On("LaunchAppWithErrorHandling", args =>
            {
                _launched.Add(new KeyValuePair<ILaunchable, LaunchParameters>((ILaunchable)args[0], (LaunchParameters)args[1]));
                return Task.FromResult<Exception>(null);
            });
            // The launch service is passed as a delegate that returns the same recorded instance
            // on every call.
            return new IntegratedAppLaunchService(_apps.Object, context.Object, () => launchService.Object);
        }

        [Fact]
        public async Task An_app_details_page_and_the_change_password_page_open_as_their_own_apps_on_the_app_market()
        {
            // The app market is found only under the key APP0; any other key gives null. Notes is
            // never looked up in the cache and is passed to the service directly.
            var appMarket = CreateWebApp("APP0", "https://market.test/");
            _apps.On("GetAppOrNull", args => (string)args[0] == "APP0" ? appMarket : null);
            var notes = CreateWebApp("Notes", "https://notes.test/");
            var service = CreateService();

            // A null result means no failure. The Search referrer given here must come back on the
            // recorded launch parameters.
            Assert.Null(await service.LaunchAppInfo(LaunchReferrer.Search, notes));
            Assert.Null(await service.LaunchChangePassword(LaunchReferrer.Toolbar));

            Assert.Equal(2, _launched.Count);
            var details = Assert.IsAssignableFrom<IWebApp>(_launched[0].Key);
            Assert.Equal("APP0-INFO-Notes", details.AppKey);
            Assert.Equal("Notes", details.DisplayName);
            Assert.Equal("https://market.test/apps/Notes", details.DefaultLocation.Url);
            Assert.True(details.MagnetoAppLaunchDetails.IsPopup);
            Assert.Equal(LaunchReferrer.Search, _launched[0].Value.Referrer);
            // The change password page uses the environment's address, not the app market's URL.
            Assert.Equal("https://sso.test/password/change", _launched[1].Key.DefaultLocation.Url);
            Assert.Equal(LaunchReferrer.Toolbar, _launched[1].Value.Referrer);
        }

        [Fact]
        public async Task Without_the_app_market_or_a_page_address_nothing_opens_and_the_failure_is_the_result()
        {
            var service = CreateService();
            // With no app market, both calls return an InvalidOperationException instead of
            // throwing. StartLaunchAppMarket yields a task whose result is another task, hence the
            // double await.
            Assert.IsType<InvalidOperationException>(await service.LaunchChangePassword(LaunchReferrer.Toolbar));
            Assert.IsType<InvalidOperationException>(await await service.StartLaunchAppMarket(LaunchReferrer.EmbeddedAppMarket));

            // This answers GetAppOrNull with the APP0 app for any key, so only the missing page
            // address is left to fail the next call.
            _apps.Returns("GetAppOrNull", CreateWebApp("APP0", "https://market.test/"));
            Assert.IsType<InvalidOperationException>(await service.LaunchChangeSecurityQuestions(LaunchReferrer.Toolbar));

            // None of the three failed calls reached the launch service.
            Assert.Empty(_launched);
        }

        private static WebApp CreateWebApp(string key, string url)
        {
            // Every app built here shares one WebView2 engine on the default container.
            var engine = new BrowserEngineDescriptor(BrowserEngineType.WebView2, "webview2", "default", false, true);
            return LaunchServicesTests.CreateApp<WebApp>(AppType.Web, key, url, details =>
            {
                details.MoreInfoUrl = "https://market.test/apps/" + key;
                details.BrowserTechnology = new BrowserTechnology(engine, BrowserContainerType.Default);
            });
        }
    }
}
