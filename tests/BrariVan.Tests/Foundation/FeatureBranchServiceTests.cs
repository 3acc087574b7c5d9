/*
 * Checks that switching to a feature branch works in three steps. It picks the newest package
 * version carrying the branch key as an alias, whatever its case. It saves the key through a
 * settings update. It restarts the toolbar into that version. The Fake helper comes from
 * ToolbarUpdaterTests through the static import. Its Args calls read back recorded calls, indexed
 * here as call then argument.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Settings;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UserSettings;
using BrariVan.Toolbar.Model.FeatureBranchService;
using BrariVan.Toolbar.Model.RestartService;
using Xunit;
using static BrariVan.Tests.Foundation.ToolbarUpdaterTests;

namespace BrariVan.Tests.Foundation
{
    public class FeatureBranchServiceTests
    {
        [Fact]
        public async Task SwitchingToAFeatureBranchSavesItsKeyAndRestartsIntoItsNewestVersion()
        {
            // Two versions alias the key in different case and 2.0 is chosen at 657. So matching
            // ignores case, the higher version wins, and "other" is left out.
            var versions = new[] { Version("1.0", "feat-x"), Version("2.0", "FEAT-X"), Version("3.0", "other") };
            var location = new Fake<IPackageLocation>().Returns("Versions", versions).Object;
            var manifest = new Fake<IPackagedApp>().Returns("PackageLocations", new[] { location }).Object;
            // Only the "tbng_manifest" app key yields the manifest. Every other key gets null.
            var apps = new Fake<IAppsCache>().On("GetApp", a => (string)a[0] == "tbng_manifest" ? manifest : null);
            var restart = new Fake<IRestartToolbarService>();
            var settings = new Fake<ISettingsProvider>();
            var service = new FeatureBranchService(apps.Object, restart.Object, new Fake<IToolbarContext>().Object, settings.Object);

            await service.LaunchSpecificVersion("feat-x");

            // The settings change is passed as a function. Applying it to fresh settings shows it
            // sets FeatureBranchKey.
            var update = (Func<ToolbarSettings, ToolbarSettings>)settings.Args("UpdateSettings")[0][0];
            Assert.Equal("feat-x", update(new ToolbarSettings()).FeatureBranchKey);
            var call = Assert.Single(restart.Args("RestartAsync"));
            Assert.Equal(ShutdownReason.FeatureBranchSwitch, call[0]);
            Assert.Equal(ShutdownMethod.BootsAfterPackageReady, call[3]);
            // The restart's sixth argument rewrites the launch arguments. From
            // "/TargetVersion=9.0" and "/Silent" it drops the target version, keeps "/Silent" and
            // appends "/SpecificVersion=2.0".
            var arguments = ((Func<List<string>, List<string>>)call[5])(new List<string> { "/TargetVersion=9.0", "/Silent" });
            Assert.Equal(new[] { "/Silent", "/SpecificVersion=2.0" }, arguments);
        }

        private static IPackageLocation Version(string version, string alias) =>
            new Fake<IPackageLocation>().Returns("PackageVersion", version).Returns("Aliases", new[] { alias }).Object;
    }
}
