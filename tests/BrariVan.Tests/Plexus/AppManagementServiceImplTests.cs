/*
 * Drives AppManagementServiceImpl.TryRepairApp against an app cache that knows only CHARTS and a
 * repair fake shared by the whole test. It checks the result codes, the exceptions thrown and the
 * arguments Repair receives. Dependencies the repair path does not use are lazies returning null.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Tests.Foundation;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation.Model.AppIcons;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web.IntegratedApps;
using BrariVan.Toolbar.Foundation.Model.AppRepair;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Generated.BrariVan;
using Xunit;

namespace BrariVan.Tests.Plexus
{
    public class AppManagementServiceImplTests
    {
        /// <summary>
        /// Shared across both Service calls in a test, so a handler set after the first call
        /// affects only later ones, and Args collects calls from all of them.
        /// </summary>
        private readonly ToolbarUpdaterTests.Fake<IAppRepairService> _repair = new ToolbarUpdaterTests.Fake<IAppRepairService>();

        private AppManagementServiceImpl Service(IToolbarApp app)
        {
            // Any key but CHARTS comes back null, which the second test uses to stand for an
            // unknown app.
            var cache = new ToolbarUpdaterTests.Fake<IAppsCache>().On("GetAppOrNull", args => (string)args[0] == "CHARTS" ? app : null);
            return new AppManagementServiceImpl(new Lazy<IAppsCache>(() => cache.Object), new Lazy<IAppRepairService>(() => _repair.Object),
                new Lazy<IIntegratedAppLaunchService>(() => null), new Lazy<IAppIconFileCache>(() => null), new Lazy<IToolbarContext>(() => null),
                new ToolbarUpdaterTests.Fake<IMyAppsService>().Object);
        }

        private static IToolbarApp App(bool canRepair) => new ToolbarUpdaterTests.Fake<IToolbarApp>().Returns("CanRepairApp", canRepair).Object;

        private static TryRepairOrDeleteAppRequest Request(string appKey) => new TryRepairOrDeleteAppRequest { AppKey = appKey };

        [Fact]
        public async Task ARepairOfARunningAppAnswersApplicationIsRunningAndOtherwiseSuccessWithoutClosingIt()
        {
            var app = App(canRepair: true);
            var repaired = await Service(app).TryRepairApp(Request("CHARTS"), null);
            // From here on Repair fails with AppIsRunningException. The service is expected to
            // turn that into ApplicationIsRunning instead of letting it escape.
            _repair.On("Repair", args => Task.FromException(new AppIsRunningException()));
            var running = await Service(app).TryRepairApp(Request("CHARTS"), null);

            Assert.Equal(TryRepairOrDeleteAppResponse.Types.TryRepairOrDeleteAppResult.Success, repaired.Result);
            Assert.Equal(TryRepairOrDeleteAppResponse.Types.TryRepairOrDeleteAppResult.ApplicationIsRunning, running.Result);
            // The second argument of every Repair call is false, both for the call that succeeded
            // and for the one that met a running app.
            Assert.All(_repair.Args("Repair"), args => Assert.Equal(false, args[1]));
        }

        [Fact]
        public async Task AnUnknownOrUnrepairableAppFailsTheRepairBeforeTheRepairServiceIsAsked()
        {
            // xUnit's ThrowsAsync matches the exact type, so these pass only for a plain
            // Exception, not a subclass.
            await Assert.ThrowsAsync<Exception>(() => Service(App(canRepair: true)).TryRepairApp(Request("NEWS"), null));
            var unrepairable = await Assert.ThrowsAsync<Exception>(() => Service(App(canRepair: false)).TryRepairApp(Request("CHARTS"), null));

            Assert.Contains("CHARTS", unrepairable.Message);
            // Neither failure reached the repair fake, because the lookup and the CanRepairApp
            // check both come before it.
            Assert.Empty(_repair.Args("Repair"));
        }
    }
}
