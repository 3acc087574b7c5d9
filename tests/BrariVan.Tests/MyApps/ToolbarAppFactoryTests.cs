/*
 * Builds toolbar apps from hand-made AppDetails through a real ToolbarAppFactory. Each test checks
 * what the factory derives from the OS bitness, the command-line switches and the install checker:
 * the app kind picked, the launch restriction set, the entry point chosen and the log requests of
 * a web app. CreateFactory and Details give every test the same fixed inputs. Tests vary only the
 * bitness, the arguments and whatever the Details callback changes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Exe;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Exe;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.LogShipping;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using BrariVan.Toolbar.Foundation.Model.SystemInformation;
using Xunit;

namespace BrariVan.Tests.MyApps
{
    // My apps as the toolbar builds them from the service's app details: the factory picks the app
    // kind and restricts what may not launch here; a web app's log request follows its engine.
    public class ToolbarAppFactoryTests
    {
        [Fact]
        public void Apps_built_from_the_service_data_get_their_kind_restrictions_and_log_requests()
        {
            // A 32-bit OS together with /Disable64BitChromiumApps, so the Chromium web app built
            // below is expected to be restricted for needing a 64-bit OS.
            var factory = CreateFactory(OSBitness.X86, "/Disable64BitChromiumApps");
            var chromium64 = new BrowserTechnology(new BrowserEngineDescriptor(BrowserEngineType.Chromium, "c", "v120", false, true), BrowserContainerType.Default);

            // Only the engine changes here. Details otherwise gives Internet Explorer, so this app
            // alone meets the Chromium rule.
            var web = (WebApp)factory.Create(Details(AppType.Web, "NEWS", d => d.BrowserTechnology = chromium64));
            var bundle = factory.Create(Details(AppType.DesktopShellBundle, "MagnetoWeb"));
            var exe = factory.Create(Details(AppType.Exe, "NOTES"));

            Assert.Equal(LaunchRestrictionReason.Requrires64BitOS, web.LaunchRestrictionReason);
            // NoStyles never finds an entry-point key for the app, so the key checked here is the
            // one the factory settles on by itself.
            Assert.Equal("BrowserWindow", web.MagnetoAppLaunchDetails.CalculatedEntryPointKey);
            Assert.IsType<MagnetoBundleApp>(bundle);
            // NothingInstalled reports every exe app as missing, so NOTES gets NotInstalled
            // whatever else holds.
            Assert.Equal(LaunchRestrictionReason.NotInstalled, exe.LaunchRestrictionReason);

            // The requests come out in a fixed order that the assertions depend on: the app's own
            // key first and ChromiumHost last. Only that last request's sub-queries are checked,
            // and they include the app key wrapped in wildcards.
            var requests = LogRequestHelper.GetAppLogRequest(web).ToList();
            Assert.Equal(new[] { "NEWS", "TBNG", "ChromiumHost" }, requests.Select(r => r.AppKey));
            Assert.Equal(new[] { "ChromiumHost*", "SharedConsole*", "*NEWS*" },
                requests.Last().LogSubQueries.Select(q => q.FileFilter));
        }

        [Fact]
        public void Apps_the_details_forbid_or_ext_apps_only_mode_excludes_are_restricted()
        {
            // With /ExtAppsOnly on a 64-bit OS, restrictions come from the details and the app
            // kind, not from bitness.
            var factory = CreateFactory(OSBitness.X64, "/ExtAppsOnly");

            var forbidden = factory.Create(Details(AppType.Web, "NEWS", d => d.AllowLaunch = false));
            var dotNet = factory.Create(Details(AppType.DotNet, "CALC"));
            var web = factory.Create(Details(AppType.Web, "MAIL"));

            // AllowLaunch = false yields NoPermissions even though the mode applies too. MAIL, the
            // same kind with launch allowed, stays unrestricted, so the mode does not exclude web
            // apps.
            Assert.Equal(LaunchRestrictionReason.NoPermissions, forbidden.LaunchRestrictionReason);
            Assert.Equal(LaunchRestrictionReason.NotAllowedInCurrentEnvironment, dotNet.LaunchRestrictionReason);
            Assert.Null(web.LaunchRestrictionReason);
        }

        [Fact]
        public void Electron_apps_are_restricted_like_the_others()
        {
            var factory = CreateFactory(OSBitness.X64, "/ExtAppsOnly");

            var forbidden = factory.Create(Details(AppType.Electron, "CHAT", d => d.AllowLaunch = false));
            var board = factory.Create(Details(AppType.Electron, "BOARD"));
            // Electron apps follow the same rules as the other kinds, except that the key
            // ElectronNotifier is left unrestricted while BOARD, also Electron, is excluded by the
            // mode.
            var notifier = factory.Create(Details(AppType.Electron, "ElectronNotifier"));

            Assert.Equal(LaunchRestrictionReason.NoPermissions, forbidden.LaunchRestrictionReason);
            Assert.Equal(LaunchRestrictionReason.NotAllowedInCurrentEnvironment, board.LaunchRestrictionReason);
            Assert.Null(notifier.LaunchRestrictionReason);
        }

        /// <summary>
        /// Builds a real factory around test doubles: nothing installed, a fixed OS bitness and no
        /// cached styles. The args become the command-line switches the factory reads, and the
        /// final null argument is passed as is.
        /// </summary>
        private static ToolbarAppFactory CreateFactory(OSBitness bitness, params string[] args)
        {
            var entryAssembly = new EntryAssemblyProvider(typeof(ToolbarDirectoriesProvider).Assembly);
            return new ToolbarAppFactory(new ToolbarDirectoriesProvider(new PathService(entryAssembly), entryAssembly),
                new CommandLineArguments(args), new NothingInstalled(), new OsVersion(bitness), new NoStyles(), null);
        }

        /// <summary>
        /// Returns launchable details with one Default location at a loopback address built from
        /// the key, and an Internet Explorer engine. AppId is 7 for every app, so apps differ only
        /// by key and type.
        /// </summary>
        private static AppDetails Details(AppType type, string key, System.Action<AppDetails> more = null)
        {
            var details = new AppDetails
            {
                AppId = 7, AppType = type, AppKey = key, Name = key, DisplayName = key, AllowLaunch = true,
                DefaultLocationName = "Default",
                Locations = new[] { new AppLocation("Default", "https://127.0.0.1/" + key, 0) },
                PackageLocations = new PackageLocation[0],
                Attributes = new List<AppAttribute>(),
                BrowserTechnology = new BrowserTechnology(new BrowserEngineDescriptor(BrowserEngineType.InternetExplorer, "ie", "11", false, false), BrowserContainerType.Default),
            };
            // Runs after the defaults are set, so the callback's changes override them; a null
            // callback keeps the defaults.
            more?.Invoke(details);
            return details;
        }

        private sealed class NothingInstalled : IExeAppInstalledChecker
        {
            public bool IsAppInstalled(IExeApp app) => false;
        }

        private sealed class OsVersion : IOSVersionService
        {
            /// <summary>
            /// Only the bitness matters here; the version is left at its default and the other
            /// argument null.
            /// </summary>
            public OsVersion(OSBitness bitness) => Description = new OSDescription(default(OSVersion), null, bitness);
            public OSDescription Description { get; }
        }

        private sealed class NoStyles : IWebAppStyleCache
        {
            /// <summary>
            /// Always reports no key, which leaves the factory to its own entry-point choice.
            /// </summary>
            public bool TryGetWebApplicationEntryPointKey(string applicationKey, out string webAppEntryPointKey)
            {
                webAppEntryPointKey = null;
                return false;
            }

            public Task InitializeAsync() => Task.CompletedTask;
        }
    }
}
