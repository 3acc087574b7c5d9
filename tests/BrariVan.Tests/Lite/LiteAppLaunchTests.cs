/*
 * Drives Lite's AppLauncherService with command-line arguments and captures the launch messages it
 * causes. FakeLaunchService plays three roles: it is the startup-parameter source, the factory
 * that turns app details into DotNetApp objects for the AppsCache, and the launch service.
 * LaunchApp builds each message with Lite's own message factory and records it instead of starting
 * anything. The cache holds only a Blotter app, so any other key on the command line fails to
 * launch.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DotNet;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.DotNet;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using BrariVan.Toolbar.Lite.Model.AppLaunch;
using BrariVan.Toolbar.Lite.Model.Configuration;
using BrariVan.Toolbar.Lite.Services.AppLauncher;
using BrariVan.Toolbar.Lite.Services.StartupParametersProvider;
using Xunit;

namespace BrariVan.Tests.Lite
{
    // The apps named on Lite's command line go through AppLauncherService to the launch service, one
    // area each; the .NET app's launch message comes from Lite's factory, which adds the package
    // arguments of the command line. The apps cache is the library's; the launch service is the
    // test's and only builds the message, as the toolbar's launch message factory does for a .NET app.
    public class LiteAppLaunchTests
    {
        [Fact]
        public async Task A_command_line_app_launches_in_its_own_area_with_the_package_arguments()
        {
            // The first argument is the executable name. The package arguments include a quoted
            // value and a bare word without '='.
            var toolbar = new FakeLaunchService("lite.exe", "ngl.appKey=Blotter", "ngl.appPackageArguments=user=bob mode=\"fast\" x");
            var area = UiKey.Empty;
            // LaunchSucceeded reports the area each app was launched into; the test keeps the last
            // one.
            toolbar.Launcher.LaunchSucceeded += (areaId, appKey, args) => area = areaId;

            await toolbar.Launcher.LaunchAsync(toolbar.Args);

            var message = Assert.Single(toolbar.Messages);
            Assert.Equal("Blotter", message.AppKey);
            // The area id starts with a fixed prefix followed by the app key, and is reused as the
            // message's app instance id.
            Assert.StartsWith("TBNGLITE-Blotter-", area.ToString());
            Assert.Equal(area.ToString(), message.AppInstanceId);
            // The quotes around the mode value are removed, and the bare x without '=' does not
            // appear among the parameters.
            Assert.Equal(new Dictionary<string, string> { ["user"] = "bob", ["mode"] = "fast" }, message.Parameters);
        }

        [Fact]
        public async Task A_failed_helper_app_shows_no_message_and_the_next_app_still_launches()
        {
            // The helper key is not in the cache, so its launch fails, and that failure must not
            // stop Blotter from launching.
            var toolbar = new FakeLaunchService("ngl.appKey=TBNG-HELPER", "ngl.appKey=Blotter");
            var failures = 0;
            toolbar.Launcher.LaunchFailed += () => failures++;

            // The user message service is null here: asking it for a message would fail the launch.
            await toolbar.Launcher.LaunchAsync(toolbar.Args);

            Assert.Equal(1, failures);
            // Only Blotter reaches LaunchApp, so exactly one message is recorded.
            Assert.Equal("Blotter", Assert.Single(toolbar.Messages).AppKey);
            // The Launching task has finished once LaunchAsync returns, even though one launch
            // failed.
            Assert.True(toolbar.Launcher.Launching.IsCompleted);
        }

        private sealed class FakeLaunchService : ILaunchService, IToolbarAppFactory, IStartupParametersProvider
        {
            private readonly AppsCache _apps;
            private readonly LiteDotNetAppLaunchMessageFactory _messageFactory;
            public readonly List<IDotNetAppLaunchMessage> Messages = new List<IDotNetAppLaunchMessage>();
            public readonly string[] Args;
            public readonly AppLauncherService Launcher;

            public FakeLaunchService(params string[] args)
            {
                Args = args;
                var parser = new LiteCommandLineParametersParser();
                // The message factory reads its command line through this object's
                // StartupParameters, so it sees the same Args as the launcher.
                _messageFactory = new LiteDotNetAppLaunchMessageFactory(new LiteCommandLineArgumentsProvider(this, () => parser, null));
                // The cache builds its app objects through Create below.
                _apps = new AppsCache(() => this, () => null);
                // Seeds the cache with a single launchable Blotter app; no other key is known.
                _apps.Merge(new IAppDetails[] { Details("Blotter") }, null, null);
                Launcher = new AppLauncherService(_apps, () => parser, () => null, this, null);
            }

            /// <summary>
            /// A new StartupParameters is built from Args on every read.
            /// </summary>
            public IStartupParameters StartupParameters => new StartupParameters(Args);

            public void ReadStartupParameters()
            {
            }

            /// <summary>
            /// Builds a DotNetApp whose directories are resolved from the assembly that contains
            /// ToolbarDirectoriesProvider.
            /// </summary>
            public IModifiableToolbarApp Create(IAppDetails appDetails)
            {
                var entryAssembly = new EntryAssemblyProvider(typeof(ToolbarDirectoriesProvider).Assembly);
                return new DotNetApp(appDetails, new ToolbarDirectoriesProvider(new PathService(entryAssembly), entryAssembly));
            }

            /// <summary>
            /// Looks the app up in the cache by key, builds its message, and returns a null running
            /// application in place of a started process.
            /// </summary>
            public Task<IRunningApplication> LaunchApp(string appKey, LaunchParameters launchParameters)
            {
                Messages.Add(_messageFactory.Create(_apps.GetApp<IDotNetApp>(appKey), launchParameters));
                return Task.FromResult<IRunningApplication>(null);
            }

            /// <summary>
            /// The launcher in these tests only uses the app-key overload; any other overload
            /// throws.
            /// </summary>
            public Task<IRunningApplication> LaunchApp(ILaunchable launchable, LaunchParameters launchParameters) => throw new NotSupportedException();
            public Task<Exception> LaunchAppWithErrorHandling(ILaunchable launchable, LaunchParameters launchParameters) => throw new NotSupportedException();
            public Task<Task<Exception>> StartAppLaunchWithErrorHandling(ILaunchable launchable, LaunchParameters launchParameters) => throw new NotSupportedException();
            public Task<Exception> LaunchAppWithErrorHandling(string appKey, LaunchParameters launchParameters) => throw new NotSupportedException();

            /// <summary>
            /// A .NET app that is allowed to launch, with no locations, package locations or
            /// attributes.
            /// </summary>
            private static AppDetails Details(string appKey) => new AppDetails
            {
                AppId = 3,
                AppType = AppType.DotNet,
                AppKey = appKey,
                Name = appKey,
                DisplayName = appKey,
                AllowLaunch = true,
                Locations = new AppLocation[0],
                PackageLocations = new PackageLocation[0],
                Attributes = new List<AppAttribute>(),
            };
        }
    }
}
